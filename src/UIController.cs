/*
 * Runs the menus of a question quiz: a start screen, a level selector built from the database's
 * packed questions, a game panel where the player types answers and spends hints, and a solution
 * panel. Start caches references found by child names in the panel hierarchies. GenerateLevelUI
 * must then be called to create one pack header per pack and one button per question, kept in
 * lists indexed by pack and level and in a dictionary keyed by question id. EnablePanel switches
 * between the four main screens and refreshes the one that becomes active. Revealed hint counts
 * are saved per question in PlayerPrefs, and the class also handles the name dialog, the
 * highscores and a volume slider that closes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class UIController : MonoBehaviour {
    /// <summary>
    /// Indexed as [packIndex][levelIndex], the same order as databaseManager.packedQuestions, so a
    /// question's levelIndex.x and levelIndex.y locate its button.
    /// </summary>
    List<List<LevelButton>> levelButton = new List<List<LevelButton>>();
    /// <summary>
    /// Keyed by question id as a string; it lets the button click handlers find their question
    /// without holding indexes.
    /// </summary>
    Dictionary<string, LevelButton> levelButtonDict = new Dictionary<string, LevelButton>();
    List<PackButton> packButtonList = new List<PackButton>();
    private class PackButton {
        public string packName;
        public Button button;
        public Image buttonImage;
        public TextMeshProUGUI headerText;
        public GameObject childContent;
        public int levelCount;
        /// <summary>
        /// Number of completed levels needed before the pack header becomes clickable.
        /// </summary>
        public int unlockReq;
    }

    private class LevelButton {
        public Image borderImage;
        public Button button;
        public RawImage thumbnail;
        public RawImage cover;
        public TextMeshProUGUI number;
        public Question question;
    }

    [HideInInspector] public int totalLevelAmount;

    /// <summary>
    /// currentPackIndex is set only by EnterPack, so it names the pack last opened or closed in the
    /// selector, not necessarily the pack of currentLevel.
    /// </summary>
    int currentPackIndex, currentLevelIndex;

    [Header("General")]
    public GameObject startPanel;
    enum UIPanels { Start, LevelSelector, Game, Solution }
    UIPanels currentPanel;

    [Header("Level selector panel")]
    public GameObject levelPanel;
    public GameObject packPrefab;
    public GameObject levelPrefab;
    private RectTransform packContent;
    public Material greyscaleShader;

    [Header("Game panel")]
    public GameObject gamePanel;
    RawImage gamePanelThumbnail;
    public TMP_InputField inputSolution;
    Image wrongEffect;
    Coroutine wrongEffectRoutine;
    /// <summary>
    /// Number of hint slots the player has opened on the current level; RevealHint can push it past
    /// hintTexts.Length.
    /// </summary>
    int lastRevealedHint = 0;
    Button hintButton;
    TextMeshProUGUI hintButtonText;
    Button playFullSongButton;
    TextMeshProUGUI[] hintTexts;
    GameObject gamePanelThumbnailCover;
    [HideInInspector] public Question currentLevel;

    [Header("Solution panel")]
    public GameObject solutionPanel;
    RawImage thumbnailSolutionPanel;
    TextMeshProUGUI textSolutionPanel;

    [Header("Main header panel")]
    public GameObject headerPanel;
    TextMeshProUGUI mainHeaderUpperText;
    TextMeshProUGUI mainHeaderLowerText;
    Image noteFiller;

    [Header("Volume panel")]
    public Image volIconImg;
    public Slider volSlider;
    bool volumeOpened;

    [Header("Icons")]
    public Sprite[] networkIcons;

    [Header("Name request")]
    public GameObject requestNamePanel;
    public TMP_InputField insertNameField;
    public TMP_Dropdown networkDropdown;
    public Button acceptNameButton;
    public GameObject cancelNameButton;
    public Transform scoreTextsParent;
    ScoreLine[] scoreLines;

    [Header("Highscores")]
    public GameObject highscorePanel;
    public GameObject highscoreButton;

    private void Awake() {
        // Registered in Awake so that other components can reach this controller in their own
        // Start.
        StaticManager.uiController = this;
    }

    void Start() {
        // Must run before EnablePanel, which writes to the header texts cached here.
        SetMainGameobjects();
        EnablePanel(UIPanels.Start);
        // Opens the name dialog on launch when no username is stored or the stored network is -1,
        // without a click sound.
        OpenCloseRequestNamePanel(string.IsNullOrEmpty(StaticManager.databaseManager.GetCurrentUsername()) || StaticManager.databaseManager.GetCurrentNetwork() == -1, false);

        highscoreButton.SetActive(false);
    }

    /// <summary>
    /// Every lookup depends on the exact child names and child order in the prefabs; renaming a
    /// child makes Find return null and the GetComponent call after it throws.
    /// </summary>
    void SetMainGameobjects() {
        //Game panel
        Transform gThumbGroupTr = gamePanel.transform.Find("ThumbnailGroup");
        gamePanelThumbnail = gThumbGroupTr.Find("Thumbnail").GetComponent<RawImage>();
        gamePanelThumbnailCover = gThumbGroupTr.Find("Cover").gameObject;

        wrongEffect = gamePanel.transform.Find("WrongEffect").GetComponent<Image>();
        wrongEffect.enabled = false;

        thumbnailSolutionPanel = solutionPanel.transform.GetChild(0).Find("ThumbnailMask").GetChild(0).GetComponent<RawImage>();
        textSolutionPanel = solutionPanel.transform.GetChild(0).Find("Title").GetComponentInChildren<TextMeshProUGUI>();

        Transform hintBtnRef = gamePanel.transform.Find("Buttons").Find("HintFrames");
        
        hintButton = hintBtnRef.parent.Find("FirstButtonLine").Find("HintButton").GetComponent<Button>();
        hintButtonText = hintButton.GetComponentInChildren<TextMeshProUGUI>();
        playFullSongButton = hintBtnRef.parent.Find("FirstButtonLine").Find("PlayFullSongButton").GetComponent<Button>();
        
        // The number of hint slots comes from the children of HintFrames, not from any question,
        // so a level can have more or fewer hints than slots.
        int hintCount = hintBtnRef.childCount;
        hintTexts = new TextMeshProUGUI[hintCount];
        for (int i = 0; i < hintCount; i++) {
            hintTexts[i] = hintBtnRef.GetChild(i).GetComponentInChildren<TextMeshProUGUI>();
        }

        //Main header
        mainHeaderUpperText = headerPanel.transform.GetChild(0).GetChild(0).Find("HeaderUpperText").GetComponent<TextMeshProUGUI>();
        mainHeaderLowerText = headerPanel.transform.GetChild(0).GetChild(0).Find("HeaderLowerText").GetComponent<TextMeshProUGUI>();
        noteFiller = headerPanel.transform.GetChild(0).GetChild(0).Find("NoteBg").GetChild(0).GetComponent<Image>();
    }

    public void GenerateLevelUI() {
        packContent = levelPanel.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        // Creates every pack header and then its level buttons, because SetNewLevelButton parents
        // each button under the pack's ContentPack object.
        for (int i = 0; i < StaticManager.databaseManager.packedQuestions.Count; i++) {
            SetNewPackButton(i);
            for (int j = 0; j < StaticManager.databaseManager.packedQuestions[i].Count; j++) {
                SetNewLevelButton(i, j);
            }
            // Refreshes the headers of all packs created so far after each pack; the last call
            // covers every pack.
            UpdatePackHeadersDependingOnCurrentSolvedSongs();
        }
        // Greys out nothing itself; it marks already solved questions as completed once all
        // buttons exist.
        RevealAllCompletedLevels();
    }

    private void SetNewPackButton(int packIndex) {
        Transform packTr = Instantiate(packPrefab, packContent).transform;
        // D2 pads to two digits, so pack index 0 becomes Pack_01 and index 11 becomes Pack_12.
        packTr.name = "Pack_" + (packIndex + 1).ToString("D2");

        levelButton.Add(new List<LevelButton>());

        PackButton newPackButton = new PackButton();
        newPackButton.button = packTr.transform.Find("HeaderPack").GetComponent<Button>();
        newPackButton.buttonImage = newPackButton.button.GetComponent<Image>();
        newPackButton.buttonImage.color = StaticManager.dataManager.config.GetColor(AvailableColors.lightBgColor);
        newPackButton.childContent = packTr.transform.Find("ContentPack").gameObject;
        newPackButton.childContent.SetActive(false);
        newPackButton.levelCount = StaticManager.databaseManager.packedQuestions[packIndex].Count;
        newPackButton.unlockReq = GetPackRequirement(packIndex);
        newPackButton.headerText = newPackButton.button.GetComponentInChildren<TextMeshProUGUI>();
        // The pack name is read from the category of its first question, so each pack needs at
        // least one question.
        newPackButton.packName = StaticManager.databaseManager.packedQuestions[packIndex][0].category;
        packButtonList.Add(newPackButton);

        // The lambda captures the parameter packIndex, so each header passes its own index.
        newPackButton.button.onClick.AddListener(delegate { PressPackButton(packIndex); });
    }

    private void SetNewLevelButton(int packIndex, int levelIndex) {
        totalLevelAmount++;

        GameObject levelGo = Instantiate(levelPrefab, packButtonList[packIndex].childContent.transform);
        LevelButton newLevelButton = new LevelButton();
        levelButton[packIndex].Add(newLevelButton);
        newLevelButton.question = StaticManager.databaseManager.packedQuestions[packIndex][levelIndex];
        levelGo.name = newLevelButton.question.id.ToString();
        // Dictionary.Add throws on a key that is already present, so two questions with the same
        // id stop the build here.
        levelButtonDict.Add(newLevelButton.question.id.ToString(), newLevelButton);

        newLevelButton.button = levelGo.GetComponent<Button>();
        newLevelButton.borderImage = levelGo.GetComponent<Image>();
        // Uncompleted border color; RevealLevelAsCompleted swaps it for the completed color.
        newLevelButton.borderImage.color = StaticManager.dataManager.config.uncompletedBorderColor;
        newLevelButton.thumbnail = levelGo.transform.Find("Mask").Find("Thumbnail").GetComponent<RawImage>();
        newLevelButton.cover = levelGo.transform.Find("Mask").Find("Cover").GetComponent<RawImage>();
        newLevelButton.thumbnail.texture = newLevelButton.question.tex;
        if (newLevelButton.cover != null) {
            newLevelButton.cover.texture = newLevelButton.question.tex;
        }

        newLevelButton.button.onClick.AddListener(delegate { PressLevelButton(newLevelButton.question.id.ToString()); });
    }

    private int GetPackRequirement(int currentPackIndex) {
        // Returns 0 for every pack, so UpdatePackHeadersDependingOnCurrentSolvedSongs treats a
        // pack as unlocked whenever completedLevels is at least 0.
        return 0;
    }

    //GO BACK BUTTONS
    #region gobacks
    public void PressGoBackButton() {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);
        // Steps back one screen: solution to game, game to level selector, level selector to
        // start; on the start screen nothing happens.
        switch (currentPanel) {
            case UIPanels.LevelSelector:
                EnablePanel(UIPanels.Start);
                break;

            case UIPanels.Game:
                EnablePanel(UIPanels.LevelSelector);
                break;

            case UIPanels.Solution:
                EnablePanel(UIPanels.Game);
                break;
        }
    }

    public void PressGoToLevelSelectorButton(int forceOpenedPack = -1) {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);
        GoToLevelSelectorButton(forceOpenedPack);
    }

    private void GoToLevelSelectorButton(int forceOpenedPack = -1) {
        // EnterPack toggles, so it is skipped when the requested pack is already current; calling
        // it then would close that pack.
        if (forceOpenedPack != -1 && currentPackIndex != forceOpenedPack) {
            EnterPack(forceOpenedPack);
        }
        EnablePanel(UIPanels.LevelSelector);
    }
    #endregion

    //PACK SELECTION LOGIC
    #region pack
    public void PressPackButton(int packIndex) {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);

        EnterPack(packIndex);
        // The scroll adjustment runs in a coroutine so it happens one frame after the pack opens.
        StartCoroutine(SetPackScrollPosition(packIndex));
    }

    private IEnumerator SetPackScrollPosition(int packIndex) {
        // Waits one frame so the layout reflects the pack that EnterPack just opened or closed.
        yield return null;
        if (packButtonList[packIndex].childContent.activeSelf) {
            // The offset grows by 95 per pack; packIndex 2 gives a y of 10 + 190 = 200. A closed
            // pack leaves the scroll where it was.
            packContent.localPosition = new Vector3(0, 10 + (packIndex * 95), 0);
        }
    }

    private void EnterPack(int packIndex) {
        currentPackIndex = packIndex;
        // Clicking an open pack closes it and clicking a closed one opens it.
        bool enableChild = !packButtonList[packIndex].childContent.activeSelf;

        for (int i = 0; i < packButtonList.Count; i++) {
            // When opening, only the clicked pack is shown and all others are closed; when
            // closing, every pack is closed. So at most one pack is open at a time.
            packButtonList[i].childContent.SetActive(enableChild ? (i == packIndex ? enableChild : !enableChild) : false);
        }
    }
    #endregion

    //LEVEL SELECTION LOGIC
    #region level
    public void PressLevelButton(string levelId) {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);
        // Looks up the question by the id string that SetNewLevelButton registered for this
        // button.
        currentLevel = levelButtonDict[levelId].question;
        EnablePanel(UIPanels.Game);
    }

    public void PressPrevNextLevel(int dir) {
        // Moving forward plays the on sound and moving back plays the off sound.
        StaticManager.audioController.PlayChkSfx(dir >= 0);
        // Mathf.Repeat wraps the index into the pack; with 5 levels, index 0 and dir -1 give 4,
        // and index 4 and dir 1 give 0.
        int newLevelIndex = (int)Mathf.Repeat(currentLevel.levelIndex.y + dir, StaticManager.databaseManager.packedQuestions[currentPackIndex].Count);
        currentLevel = StaticManager.databaseManager.packedQuestions[currentLevel.levelIndex.x][newLevelIndex];
        EnablePanel(UIPanels.Game);
    }

    public void PressContinueButton() {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);

        int packLenght = StaticManager.databaseManager.packedQuestions[currentPackIndex].Count;
        int tryLevelIndex;
        for (int i = 0; i < packLenght; i++) {
            // With i starting at 0 the current level is checked first; in a pack of 4 with
            // levelIndex.y 2 the order is 2, 3, 0, 1.
            tryLevelIndex = (currentLevel.levelIndex.y + i) % packLenght; //Revisamos los simientes niveles, empezando por el nivel siguiente al revolver, continua por los siguientes hasta que da la vuelta y llega al nivel donde estabamos nosotros. Y si no encuentra ninguno sin revolver, pues nos mete en el lvl selector.
            if (!StaticManager.databaseManager.packedQuestions[currentPackIndex][tryLevelIndex].isSolved) {
                currentLevel = StaticManager.databaseManager.packedQuestions[currentPackIndex][tryLevelIndex];
                EnablePanel(UIPanels.Game);
                return; //return en vez de break
            }
        }

        // Every level in the pack is solved, so the selector opens with this pack forced open.
        GoToLevelSelectorButton(currentPackIndex);    //Si to da completo, dandole la pack index, ojo
    }
    #endregion

    //SCREEN INFO LOGIC
    #region header info
    private void EnablePanel(UIPanels newPanel) {
        currentPanel = newPanel;
        // The header bar shows on every screen except the start screen.
        headerPanel.SetActive(currentPanel != UIPanels.Start);
        startPanel.SetActive(currentPanel == UIPanels.Start);
        levelPanel.SetActive(currentPanel == UIPanels.LevelSelector);
        gamePanel.SetActive(currentPanel == UIPanels.Game);
        solutionPanel.SetActive(currentPanel == UIPanels.Solution);

        switch (currentPanel) {
            case UIPanels.LevelSelector:
                UpdatePackHeadersDependingOnCurrentSolvedSongs();
                UpdateMainHeaderText();
                if (currentLevel != null) {
                    // Scrolls to the pack of the last level played, which can differ from
                    // currentPackIndex.
                    StartCoroutine(SetPackScrollPosition(currentLevel.levelIndex.x));
                }
                break;

            case UIPanels.Game:
                SetLevelOnGamePanel(currentLevel);
                UpdateMainHeaderText();
                break;

            case UIPanels.Solution:
                // The solution text is set by ValidateSolution before this panel is enabled, so
                // only the thumbnail is set here.
                thumbnailSolutionPanel.texture = currentLevel.tex;
                break;
        }
    }

    void UpdatePackHeadersDependingOnCurrentSolvedSongs() {
        for (int i = 0; i < packButtonList.Count; i++) {
            string packName = packButtonList[i].packName.CapitalizarInicial();
            
            // A locked header shows the required count in front of the pack name; an unlocked one
            // shows the pack number, i + 1, and the name.
            if (packButtonList[i].unlockReq > StaticManager.databaseManager.completedLevels) {
                packButtonList[i].headerText.text = string.Format(StaticManager.lang.GetText("Levels_NoteReq"), packButtonList[i].unlockReq) + " " + packName;
            }
            else {
                packButtonList[i].headerText.text = string.Format(StaticManager.lang.GetText("Levels_UnlockedPackHeader"), (i+1).ToString(), packName);
            }

            // Uses the same comparison as the header text, so clickability, text color and
            // alignment always agree with it.
            bool interactable = packButtonList[i].unlockReq <= StaticManager.databaseManager.completedLevels;
            packButtonList[i].button.interactable = interactable;
            packButtonList[i].headerText.color = (interactable) ? StaticManager.dataManager.config.textNormalColor : StaticManager.dataManager.config.textSemitransparentColor;
            packButtonList[i].headerText.alignment = (interactable) ? TextAlignmentOptions.Left : TextAlignmentOptions.Center;
        }
    }

    void UpdateMainHeaderText() {
        switch (currentPanel) {
            case UIPanels.Start:
            case UIPanels.LevelSelector:
                mainHeaderUpperText.text = StaticManager.lang.GetText("MainHeader_General");
                break;

            case UIPanels.Game:
            case UIPanels.Solution:
                mainHeaderUpperText.text = packButtonList[currentPackIndex].packName.CapitalizarInicial();
                break;
        }
        mainHeaderLowerText.text = StaticManager.databaseManager.completedLevels.ToString();
        // Multiplying by 1f makes the division floating point; 12 solved out of 48 gives 0.25,
        // while integer division would stay 0 until every level was solved.
        noteFiller.fillAmount = StaticManager.databaseManager.completedLevels * 1f / StaticManager.databaseManager.allQuestions.Count;
    }
    #endregion

    //DATA VERIFS LOGIC
    #region data verifs
    public void RevealAllCompletedLevels() {
        for (int i = 0; i < StaticManager.databaseManager.packedQuestions.Count; i++) {
            for (int j = 0; j < StaticManager.databaseManager.packedQuestions[i].Count; j++) {
                if (StaticManager.databaseManager.packedQuestions[i][j].isSolved) {
                    RevealLevelAsCompleted(StaticManager.databaseManager.packedQuestions[i][j]);
                }
            }
        }
    }

    public void RevealLevelAsCompleted(Question level) {
        // A null cover material marks a button that is already revealed, so later calls for the
        // same level return early and do nothing.
        if (levelButton[level.levelIndex.x][level.levelIndex.y].cover.material == null) {
            return;
        }

        // Removing the material also arms the early return above.
        levelButton[level.levelIndex.x][level.levelIndex.y].cover.material = null; //Quitamos la capa de cover gris 
        levelButton[level.levelIndex.x][level.levelIndex.y].borderImage.color = StaticManager.dataManager.config.GetColor(AvailableColors.CompletedBorderColor);

        // The pack header only turns the completed color once the database reports the whole pack
        // solved.
        if (StaticManager.databaseManager.CheckIfPackCompleted(level.levelIndex.x)) {
            packButtonList[level.levelIndex.x].buttonImage.color = StaticManager.dataManager.config.GetColor(AvailableColors.CompletedBorderColor);
        }

        UpdateMainHeaderText();
    }
    #endregion

    //SONG PLAYING PANEL
    #region game panel
    private void SetLevelOnGamePanel(Question level) {
        currentLevel = level;
        gamePanelThumbnail.texture = level.tex;
        // Unsolved levels keep the cover and the hint button; solved ones show the thumbnail and
        // the full-song button instead.
        gamePanelThumbnailCover.SetActive(!level.isSolved);
        hintButton.gameObject.SetActive(!level.isSolved);
        playFullSongButton.gameObject.SetActive(level.isSolved);

        if (!level.isSolved) {
            inputSolution.interactable = true;
            ClearInputSolution();
            ResetHints();
        }
        else {
            inputSolution.interactable = false;
            // A solved level shows its first listed answer in the locked input field.
            inputSolution.text = level.answers[0];
            RevealAllHints();
        }
    }

    public void InputSolutionOnExit() {
        // Ignores input on a solved level, whose field shows the answer and cannot be edited.
        if (currentLevel.isSolved) {
            return;
        }
        ValidateSolution(inputSolution.text);
    }

    private void ValidateSolution(string str) {
        // CheckSolution returns the matched answer text, or an empty string when nothing matched.
        string res = currentLevel.CheckSolution(str);
        Debug.Log("Ponemos solucion " + str + " y en realidad es " + currentLevel.answers[0] + " la respuesta encontrada ha sido:" + res);
        if (res.Length>0) {
            textSolutionPanel.text = res;
            // The solution panel is shown before the level is marked solved, so this EnablePanel
            // call does not touch currentLevel's game panel state.
            EnablePanel(UIPanels.Solution);
            ClearInputSolution();

            currentLevel.SetAsSolved();
            // Scores are synced right after the solve so the server sees the new count.
            StaticManager.databaseManager.SyncScores();
            StaticManager.audioController.PlaySfx(AudioController.SFXList.Completed);
        }
        else if (str.Length > 0) {  //Si el string no es vacio y la contraseña es incorrecta
            if (wrongEffectRoutine != null) {
                // Stops a running flash first so two fades never fight over the same alpha.
                StopCoroutine(wrongEffectRoutine);
            }
            wrongEffectRoutine = StartCoroutine(PlayWrongEffect());
            //SFX
            StaticManager.audioController.PlaySfx(AudioController.SFXList.Error);
        }
    }

    private void ClearInputSolution() {
        inputSolution.text = "";
    }

    #endregion

    #region hints

    private bool AreHintsAvailable() {
        // Without a HintSystem, hints are unlimited.
        return StaticManager.hintSystem == null || StaticManager.hintSystem.GetCurrentHints() > 0;
    }

    public void PressRevealHintButton() {
        if (!AreHintsAvailable()) { return; }

        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);
        RevealHint(true);
    }

    private void RevealHint(bool wasteHintPoint) {
        // The counter goes up before the bounds check, so clicks past the last slot still raise
        // it.
        lastRevealedHint++;
        if(lastRevealedHint > hintTexts.Length) {
            return;
        }
        // A point is spent only while the counter is within the level's own hints; slots past them
        // open empty and cost nothing.
        if (wasteHintPoint && lastRevealedHint <= currentLevel.hints.Length) {
            StaticManager.hintSystem?.WasteHint();
        }
        // Slots beyond the level's hint array are hidden instead of shown.
        ShowHint(lastRevealedHint - 1 < currentLevel.hints.Length , lastRevealedHint - 1);

        //GUARDADO DE HINT REVELADO
        PlayerPrefs.SetInt(currentLevel.id + "_Hints", lastRevealedHint);
        PlayerPrefs.Save();

        UpdateHintButton();
    }

    private void ResetHints() {
        // Restores the saved count for this level, or 0 when nothing is saved.
        lastRevealedHint = PlayerPrefs.GetInt(currentLevel.id + "_Hints", 0);

        for (int i = 0; i < hintTexts.Length; i++) {
            // Shows a slot only when it was revealed before and the level has a hint for it.
            ShowHint(i < lastRevealedHint && i < currentLevel.hints.Length, i);
        }
        UpdateHintButton();
    }

    private void RevealAllHints() {
        // Starts from 0 so that one RevealHint call per slot walks every slot; afterwards the
        // counter equals hintTexts.Length and the saved value is overwritten with it.
        lastRevealedHint = 0;
        for (int i = 0; i < hintTexts.Length; i++) {
            RevealHint(false);
        }
        UpdateHintButton();
    }

    public void UpdateHintButton() {
        // Outside the game panel the button keeps its last state; SetLevelOnGamePanel runs after
        // currentPanel is set to Game, so it always gets refreshed there.
        if (currentPanel != UIPanels.Game) {
            return;
        }
        // Enabled only when a point is available and both the slot count and the level's hint
        // count leave a hint still hidden.
        hintButton.interactable = AreHintsAvailable() && lastRevealedHint < hintTexts.Length && lastRevealedHint < currentLevel.hints.Length;
        hintButtonText.color = hintButton.interactable ? StaticManager.dataManager.config.textNormalColor : StaticManager.dataManager.config.textSemitransparentColor;
    }

    private void ShowHint(bool show, int hintIndex) {
        if (show) {
            hintTexts[hintIndex].text = currentLevel.hints[hintIndex];
            // The text's parent object is the visible hint frame, so showing or hiding acts on it
            // and not on the text.
            hintTexts[hintIndex].transform.parent.gameObject.SetActive(true);
            return;
        }
        hintTexts[hintIndex].transform.parent.gameObject.SetActive(false);
    }


    private IEnumerator PlayWrongEffect() {
        Color wEColor = wrongEffect.color;
        float timer = 1;
        wrongEffect.enabled = true;
        while (timer > 0) {
            // Alpha falls from 1 to 0 at 2 per second, so the flash lasts about half a second,
            // roughly 30 frames at 60 fps.
            timer -= 2 * Time.deltaTime;
            wEColor.a = timer;
            wrongEffect.color = wEColor;
            yield return null;
        }
        wrongEffect.enabled = false;
    }

    #endregion

    public void LevelInfoAfterCompletedButton() {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.ChkOn);
        // Opens whatever link the question builds for itself with GetNetworkUrl.
        Application.OpenURL(currentLevel.GetNetworkUrl());
    }

    #region other things
    private void OpenCloseRequestNamePanel(bool open, bool playSfx) {
        requestNamePanel.SetActive(open);
        if (open) {
            insertNameField.text = "";
            UpdateInsertNameField();
        }
        if (playSfx) {
            StaticManager.audioController.PlayChkSfx(open);
        }
        // Cancel is hidden until a username and a network index of 0 or more are stored, so a
        // first-time player has to enter a name.
        cancelNameButton.SetActive(!string.IsNullOrEmpty(StaticManager.databaseManager.GetCurrentUsername()) && StaticManager.databaseManager.GetCurrentNetwork() >= 0);
    }

    public void ButtonOpenRequestNamePanel() {
        OpenCloseRequestNamePanel(true, true);
    }

    public void ButtonCloseRequestNamePanel() {
        OpenCloseRequestNamePanel(false, true);
    }

    public void UpdateInsertNameField() {
        // A name needs at least 3 characters, '@' and spaces aside, before it can be accepted.
        acceptNameButton.interactable = insertNameField.text.Replace("@", "").Replace(" ", "").Length > 2;
    }

    public void ButtonAcceptRequestNamePanel() {
        OpenCloseRequestNamePanel(false, true);
        // Removes the same characters that UpdateInsertNameField ignored when counting the length.
        insertNameField.text = insertNameField.text.Replace("@", "").Replace(" ", "");
        // Case-insensitive: entering the stored name with other casing and the same network saves
        // and syncs nothing.
        if (StaticManager.databaseManager.GetCurrentUsername().ToLower() == insertNameField.text.Trim().ToLower() && StaticManager.databaseManager.GetCurrentNetwork() == networkDropdown.value) {
            return;
        }
        StaticManager.databaseManager.SavePlayerData(insertNameField.text, networkDropdown.value);
        StaticManager.databaseManager.SyncScores();
    }

    public void UpdateScoreList() {
        if (scoreLines == null) {
            // The score lines are collected once, on the first call, and reused afterwards.
            scoreLines = scoreTextsParent.GetComponentsInChildren<ScoreLine>();
        }

        int scoreCount = StaticManager.databaseManager.scores.Count;
        for (int i = 0; i < scoreLines.Length; i++) {
            // Lines beyond the score count, or holding a score of 0 or less, are disabled instead
            // of shown.
            if (i < scoreCount && StaticManager.databaseManager.scores[i].score > 0) {
                scoreLines[i].UpdateInfo(StaticManager.databaseManager.scores[i]);
            }
            else {
                scoreLines[i].DisableScoreLine();
            }
        }
    }

    public void ShowHighscoreButton() {
        highscoreButton.SetActive(true);
    }

    public void ButtonOpenHighscores() {
        highscorePanel.SetActive(true);
        StaticManager.audioController.PlayChkSfx(true);
    }

    public void ButtonCloseHighscores() {
        highscorePanel.SetActive(false);
        StaticManager.audioController.PlayChkSfx(false);
    }
    #endregion

    #region volume
    public void ApplyVolumeIcon(float currentVol) {
        volIconImg.sprite = (currentVol > 0) ? StaticManager.dataManager.resources.highAudioIcon : StaticManager.dataManager.resources.lowAudioIcon;
        // Any change to the volume restarts the 30-second auto-close timer.
        InvokeAutoCloseVol();
    }

    public void PressVolumeButton() {
        StaticManager.audioController.PlaySfx(AudioController.SFXList.Click);
        // Toggles the slider open and closed.
        volumeOpened = !volumeOpened;
        OpenVolumeSlideBar(volumeOpened);
    }

    private void OpenVolumeSlideBar(bool open) {
        volumeOpened = open;
        volSlider.gameObject.SetActive(volumeOpened);
        // CancelInvoke and Invoke refer to the method by its name as a string, so renaming
        // AutoCloseVolumeSlideBar breaks the timer without a compile error.
        if (open) { InvokeAutoCloseVol(); } else { CancelInvoke("AutoCloseVolumeSlideBar"); }
    }

    private void InvokeAutoCloseVol() {
        // Cancels the pending call first so the slider closes 30 seconds after the latest change,
        // not the first.
        CancelInvoke("AutoCloseVolumeSlideBar");
        Invoke("AutoCloseVolumeSlideBar", 30);
    }

    private void AutoCloseVolumeSlideBar() {
        OpenVolumeSlideBar(false);
    }
    #endregion
}
