/*
 * Shows or hides one highscore row, writing a Score's name, score and network icon into the row's
 * Name, Score and Network children.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreLine : MonoBehaviour {
    public void UpdateInfo(DatabaseManager.Score entry) {
        gameObject.SetActive(true);
        transform.Find("Name").GetComponent<TextMeshProUGUI>().text = entry.name;
        transform.Find("Score").GetComponent<TextMeshProUGUI>().text = entry.score.ToString();
        // entry.network must be a valid index into networkIcons, which the scene fills with three
        // sprites.
        transform.Find("Network").GetComponent<Image>().sprite = StaticManager.uiController.networkIcons[entry.network];
    }

    public void DisableScoreLine() {
        gameObject.SetActive(false);
    }
}
