using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the questions from Resources/questionsFile, keeps the player's progress in PlayerPrefs and
/// syncs the player's score with the highscore server at scoresUrl.
/// </summary>
public class DatabaseManager : MonoBehaviour {
    public string questionsFile = "Questions";
    public string scoresUrl;
    [HideInInspector] public List<Question> allQuestions;
    /// <summary>The questions by category, in the file's order: [pack][level].</summary>
    [HideInInspector] public List<List<Question>> packedQuestions = new List<List<Question>>();
    [HideInInspector] public int completedLevels;
    /// <summary>The highscore table, best first.</summary>
    [HideInInspector] public List<Score> scores = new List<Score>();

    [System.Serializable]
    public class Score {
        public string name;
        public int network;
        public int score;
    }

    [System.Serializable]
    class QuestionList {
        public List<Question> questions;
    }

    [System.Serializable]
    class ScoreList {
        public List<Score> scores;
    }

    void Awake() {
        StaticManager.databaseManager = this;
    }

    void Start() {
        allQuestions = JsonUtility.FromJson<QuestionList>(Resources.Load<TextAsset>(questionsFile).text).questions;
        foreach (Question question in allQuestions) {
            int pack = packedQuestions.FindIndex(p => p[0].category == question.category);
            if (pack == -1) {
                pack = packedQuestions.Count;
                packedQuestions.Add(new List<Question>());
            }
            question.levelIndex = new Vector2Int(pack, packedQuestions[pack].Count);
            packedQuestions[pack].Add(question);
            question.tex = Resources.Load<Texture2D>("Thumbnails/" + question.id);
            question.isSolved = PlayerPrefs.GetInt(question.id.ToString(), 0) == 1;
            if (question.isSolved) {
                completedLevels++;
            }
        }
        StartCoroutine(GenerateUINextFrame());
    }

    /// <summary>Waits one frame, so that UIController's Start has run.</summary>
    IEnumerator GenerateUINextFrame() {
        yield return null;
        StaticManager.uiController.GenerateLevelUI();
        SyncScores();
    }

    public string GetCurrentUsername() {
        return PlayerPrefs.GetString("Username", "");
    }

    public int GetCurrentNetwork() {
        return PlayerPrefs.GetInt("Network", -1);
    }

    public void SavePlayerData(string username, int network) {
        PlayerPrefs.SetString("Username", username);
        PlayerPrefs.SetInt("Network", network);
        PlayerPrefs.Save();
    }

    public bool CheckIfPackCompleted(int packIndex) {
        return packedQuestions[packIndex].TrueForAll(q => q.isSolved);
    }

    public void SyncScores() {
        StartCoroutine(PostScore());
    }

    /// <summary>
    /// Posts the stored player's score (no player when no name is stored) and reads back the table.
    /// A failed request is logged and leaves scores as they were.
    /// </summary>
    IEnumerator PostScore() {
        WWWForm form = new WWWForm();
        if (GetCurrentUsername().Length > 0) {
            form.AddField("name", GetCurrentUsername());
            form.AddField("network", GetCurrentNetwork().ToString());
            form.AddField("score", completedLevels.ToString());
        }
        using (UnityWebRequest request = UnityWebRequest.Post(scoresUrl, form)) {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success) {
                Debug.Log("Scores could not be synced: " + request.error);
                yield break;
            }
            scores = JsonUtility.FromJson<ScoreList>(request.downloadHandler.text).scores;
        }
        scores.Sort((a, b) => b.score - a.score);
        StaticManager.uiController.UpdateScoreList();
        StaticManager.uiController.ShowHighscoreButton();
    }
}
