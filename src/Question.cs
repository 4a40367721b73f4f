using UnityEngine;

[System.Serializable]
public class Question {
    public int id;
    public string category;
    /// <summary>Every accepted title; answers[0] is the one shown.</summary>
    public string[] answers;
    public string[] hints;
    public string link;
    [System.NonSerialized] public Texture2D tex;
    [System.NonSerialized] public Vector2Int levelIndex;
    [System.NonSerialized] public bool isSolved;

    /// <summary>
    /// The first answer equal to the guess when case and surrounding spaces are ignored, else "".
    /// </summary>
    public string CheckSolution(string guess) {
        foreach (string answer in answers) {
            if (answer.Trim().ToLower() == guess.Trim().ToLower()) {
                return answer;
            }
        }
        return "";
    }

    public void SetAsSolved() {
        isSolved = true;
        PlayerPrefs.SetInt(id.ToString(), 1);
        PlayerPrefs.Save();
        StaticManager.databaseManager.completedLevels++;
        StaticManager.uiController.RevealLevelAsCompleted(this);
    }

    public string GetNetworkUrl() {
        return link;
    }
}
