using UnityEngine;

/// <summary>
/// The player's stock of hint points, kept in PlayerPrefs; a new player starts with startingHints.
/// </summary>
public class HintSystem : MonoBehaviour {
    public int startingHints = 3;

    void Awake() {
        StaticManager.hintSystem = this;
    }

    public int GetCurrentHints() {
        return PlayerPrefs.GetInt("HintPoints", startingHints);
    }

    public void WasteHint() {
        PlayerPrefs.SetInt("HintPoints", GetCurrentHints() - 1);
        PlayerPrefs.Save();
        StaticManager.uiController.UpdateHintButton();
    }
}
