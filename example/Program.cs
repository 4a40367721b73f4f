// The host's part: the scene that Unity would load from the scene file (objects, components,
// inspector values, button wiring, blank placeholder art), and a console to play it on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// roots: the scene's top-level objects as given to PlayerLoop.Load; Find and Show search only
/// these, so anything outside them, such as the prefabs, is neither shown nor reachable by a
/// command.
/// </summary>
public static class Program {
    static GameObject[] roots;

    public static void Main() {
        // When SCORES_URL is unset or empty, a ScoreServer is started on a free loopback port and
        // its URL is used instead; otherwise server is null, which the using declaration accepts
        // and then skips disposing.
        string scoresUrl = Environment.GetEnvironmentVariable("SCORES_URL");
        using ScoreServer server = string.IsNullOrEmpty(scoresUrl) ? new ScoreServer(scoresUrl = FreeUrl()) : null;
        Load(scoresUrl);
        // Input ends at end of stream or at a line reading quit; the Trim lets surrounding spaces
        // around quit still end the loop.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) {
            Run(line);
        }
        // Prefs are written once more on exit, whether or not any command changed them.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Binding to port 0 makes the system choose an unused port, which is read back and released so
    /// the ScoreServer can listen on it; the trailing slash is required by HttpListener prefixes.
    /// </summary>
    public static string FreeUrl() {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://localhost:" + port + "/";
    }

    /// <summary>Builds the scene, loads it and runs its first frame.</summary>
    public static void Load(string scoresUrl) {
        // Every manager sits on this one object; PlayerLoop.Load calls Awake and Start in the
        // order components were added here.
        GameObject managers = new GameObject("Managers");
        DataManager data = managers.AddComponent<DataManager>();
        data.resources.highAudioIcon = new Sprite { name = "HighVolume" };
        data.resources.lowAudioIcon = new Sprite { name = "LowVolume" };
        AudioController audio = managers.AddComponent<AudioController>();
        // One placeholder clip per SFXList name, in declaration order, so (int)sfx indexes the
        // matching clip in AudioController.PlaySfx.
        audio.clips = Enum.GetNames(typeof(AudioController.SFXList)).Select(n => new AudioClip { name = n }).ToArray();
        // Adding the AudioSource after AudioController is fine, because no Awake runs until
        // PlayerLoop.Load.
        managers.AddComponent<AudioSource>();
        managers.AddComponent<LanguageManager>();
        managers.AddComponent<HintSystem>();
        managers.AddComponent<LoadingScreen>();
        // The URL must be set before Load, since DatabaseManager's first sync posts to it during
        // the first frames.
        managers.AddComponent<DatabaseManager>().scoresUrl = scoresUrl;

        GameObject canvas = new GameObject("Canvas");
        Transform c = canvas.transform;
        UIController ui = canvas.AddComponent<UIController>();
        ui.startPanel = Make(c, "StartPanel");
        Click(c, "StartPanel/PlayButton", () => ui.PressGoToLevelSelectorButton(-1));
        Click(c, "StartPanel/NameButton", ui.ButtonOpenRequestNamePanel);
        ui.highscoreButton = Click(c, "StartPanel/HighscoreButton", ui.ButtonOpenHighscores).gameObject;

        ui.headerPanel = Make(c, "HeaderPanel");
        Add<TextMeshProUGUI>(c, "HeaderPanel/Bar/Texts/HeaderUpperText");
        Add<TextMeshProUGUI>(c, "HeaderPanel/Bar/Texts/HeaderLowerText");
        // A Filled image makes Show print its fill amount.
        Add<Image>(c, "HeaderPanel/Bar/Texts/NoteBg/Fill").type = Image.Type.Filled;
        Click(c, "HeaderPanel/BackButton", ui.PressGoBackButton);
        // Content is built first; Make on LevelPanel then finds and returns that same parent
        // instead of creating a second one.
        Make(c, "LevelPanel/Viewport/Content");
        ui.levelPanel = Make(c, "LevelPanel");

        ui.gamePanel = Make(c, "GamePanel");
        Add<RawImage>(c, "GamePanel/ThumbnailGroup/Thumbnail");
        Add<Image>(c, "GamePanel/ThumbnailGroup/Cover");
        Add<Image>(c, "GamePanel/WrongEffect").color = new Color(1, 0, 0);
        ui.inputSolution = Add<TMP_InputField>(c, "GamePanel/InputSolution");
        // The edited text is dropped here; only the call to InputSolutionOnExit is forwarded.
        ui.inputSolution.onEndEdit.AddListener(text => ui.InputSolutionOnExit());
        for (int i = 1; i <= 3; i++) {
            Add<TextMeshProUGUI>(c, "GamePanel/Buttons/HintFrames/Hint" + i + "/Text");
        }
        // Creating HintButton/Text first also creates HintButton, and Click below adds the Button
        // to that existing object.
        Add<TextMeshProUGUI>(c, "GamePanel/Buttons/FirstButtonLine/HintButton/Text").text = "Hint";
        Click(c, "GamePanel/Buttons/FirstButtonLine/HintButton", ui.PressRevealHintButton);
        Click(c, "GamePanel/Buttons/FirstButtonLine/PlayFullSongButton", ui.LevelInfoAfterCompletedButton);
        Click(c, "GamePanel/Buttons/PrevButton", () => ui.PressPrevNextLevel(-1));
        Click(c, "GamePanel/Buttons/NextButton", () => ui.PressPrevNextLevel(1));

        ui.solutionPanel = Make(c, "SolutionPanel");
        Add<RawImage>(c, "SolutionPanel/Window/ThumbnailMask/Thumbnail");
        Add<TextMeshProUGUI>(c, "SolutionPanel/Window/Title/Text");
        Click(c, "SolutionPanel/Window/ContinueButton", ui.PressContinueButton);

        // The VolumeButton object gets this Image here and its Button from the Click below.
        ui.volIconImg = Add<Image>(c, "VolumeButton");
        ui.volIconImg.sprite = data.resources.highAudioIcon;
        Click(c, "VolumeButton", ui.PressVolumeButton);
        ui.volSlider = Add<Slider>(c, "VolumeSlider");
        ui.volSlider.value = 1;
        // A slider change goes to AudioController.SetVolume, which sets the global volume and asks
        // the UI controller to refresh its icon.
        ui.volSlider.onValueChanged.AddListener(audio.SetVolume);
        // Hidden at start, so slide fails with "cannot" until something makes the slider active,
        // since Act rejects inactive targets.
        ui.volSlider.gameObject.SetActive(false);

        ui.requestNamePanel = Make(c, "RequestNamePanel");
        ui.insertNameField = Add<TMP_InputField>(c, "RequestNamePanel/InsertNameField");
        ui.insertNameField.onValueChanged.AddListener(text => ui.UpdateInsertNameField());
        ui.networkDropdown = Add<TMP_Dropdown>(c, "RequestNamePanel/NetworkDropdown");
        ui.acceptNameButton = Click(c, "RequestNamePanel/AcceptNameButton", ui.ButtonAcceptRequestNamePanel);
        ui.cancelNameButton = Click(c, "RequestNamePanel/CancelNameButton", ui.ButtonCloseRequestNamePanel).gameObject;

        ui.highscorePanel = Make(c, "HighscorePanel");
        for (int i = 1; i <= 5; i++) {
            // Each of the five rows carries a ScoreLine plus Name, Score and Network children, the
            // names ScoreLine.UpdateInfo looks up.
            Add<ScoreLine>(c, "HighscorePanel/ScoreTexts/Line" + i);
            Add<TextMeshProUGUI>(c, "HighscorePanel/ScoreTexts/Line" + i + "/Name");
            Add<TextMeshProUGUI>(c, "HighscorePanel/ScoreTexts/Line" + i + "/Score");
            Add<Image>(c, "HighscorePanel/ScoreTexts/Line" + i + "/Network");
        }
        ui.scoreTextsParent = c.Find("HighscorePanel/ScoreTexts");
        Click(c, "HighscorePanel/CloseButton", ui.ButtonCloseHighscores);
        // Deactivated after its children are built; they stay in the tree but are inactive in the
        // hierarchy, so Show skips them and commands on them fail.
        ui.highscorePanel.SetActive(false);
        // Three icons, so a Score.network of 0, 1 or 2 has a sprite.
        ui.networkIcons = new[] { new Sprite { name = "Network1" }, new Sprite { name = "Network2" }, new Sprite { name = "Network3" } };

        // The prefabs are separate roots, not in roots, so Load never calls Awake or Start on them
        // and Show never prints them.
        Transform pack = new GameObject("PackPrefab").transform;
        Add<Button>(pack, "HeaderPack");
        Add<Image>(pack, "HeaderPack");
        Add<TextMeshProUGUI>(pack, "HeaderPack/Text");
        Make(pack, "ContentPack");
        ui.packPrefab = pack.gameObject;
        Transform level = new GameObject("LevelPrefab").transform;
        level.gameObject.AddComponent<Button>();
        level.gameObject.AddComponent<Image>();
        Add<RawImage>(level, "Mask/Thumbnail");
        // The cover's material and ui.greyscaleShader are the same Material object.
        Add<RawImage>(level, "Mask/Cover").material = ui.greyscaleShader = new Material { name = "Greyscale" };
        ui.levelPrefab = level.gameObject;

        roots = new[] { canvas, managers };
        // Load runs Awake on every MonoBehaviour and then Start; the first Frame then resumes
        // coroutines that yielded null, for example DatabaseManager's GenerateUINextFrame, which
        // builds the level UI and starts the score post.
        PlayerLoop.Load(roots);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Walks the path one segment at a time, reusing a child with that exact name or creating it,
    /// so calls sharing a prefix build one tree; returns the last segment's object.
    /// </summary>
    static GameObject Make(Transform parent, string path) {
        foreach (string part in path.Split('/')) {
            Transform child = parent.Find(part);
            if (child == null) {
                child = new GameObject(part).transform;
                child.SetParent(parent);
            }
            parent = child;
        }
        return parent.gameObject;
    }

    /// <summary>
    /// Always adds a new component, even when the object already has one of that type.
    /// </summary>
    static T Add<T>(Transform parent, string path) where T : Component, new() {
        return Make(parent, path).AddComponent<T>();
    }

    static Button Click(Transform parent, string path, UnityAction action) {
        Button button = Add<Button>(parent, path);
        button.onClick.AddListener(action);
        return button;
    }

    /// <summary>Runs one console command, then one frame.</summary>
    public static void Run(string line) {
        // Splits into at most three words: command, target path and the rest as argument, so "type
        // Canvas/GamePanel/InputSolution Some Title" keeps "Some Title" whole.
        string[] words = line.TrimStart().Split(' ', 3);
        string argument = words.Length > 2 ? words[2] : "";
        // Every command, including show and a failed one, is followed by one more frame at the
        // end.
        if (words[0] == "show") {
            Show();
        }
        else if (words[0] == "wait" && float.TryParse(words.Length > 1 ? words[1] : "", NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
            // Game time runs at 30 frames a second: wait 0.5 runs 15 frames, wait 0.01 rounds to
            // none; then the closing frame adds one.
            for (int frames = (int)Math.Round(seconds * 30); frames > 0; frames--) {
                PlayerLoop.Frame();
            }
        }
        else if (words[0] != "" && !Act(words[0], words.Length > 1 ? Find(words[1]) : null, argument)) {
            Console.WriteLine(("cannot " + words[0] + " " + (words.Length > 1 ? words[1] : "")).TrimEnd());
        }
        PlayerLoop.Frame();
    }

    static bool Act(string command, GameObject target, string argument) {
        // A missing target or one hidden by itself or any ancestor is refused, like a control that
        // cannot be seen.
        if (target == null || !target.activeInHierarchy) {
            return false;
        }
        Button button = target.GetComponent<Button>();
        TMP_InputField field = target.GetComponent<TMP_InputField>();
        TMP_Dropdown dropdown = target.GetComponent<TMP_Dropdown>();
        Slider slider = target.GetComponent<Slider>();
        if (command == "click" && button != null && button.interactable) {
            button.onClick.Invoke();
        }
        else if (command == "type" && field != null && field.interactable) {
            // The text is set and then both events fire with it, as when a user finishes typing:
            // on the name field this runs UpdateInsertNameField, on the solution field
            // InputSolutionOnExit.
            field.text = argument;
            field.onValueChanged.Invoke(argument);
            field.onEndEdit.Invoke(argument);
        }
        else if (command == "select" && dropdown != null && int.TryParse(argument, out int option)) {
            // Only the value is set; unlike type and slide, no listener is invoked here.
            dropdown.value = option;
        }
        else if (command == "slide" && slider != null && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
            slider.value = value;
            slider.onValueChanged.Invoke(value);
        }
        else {
            return false;
        }
        return true;
    }

    static GameObject Find(string path) {
        // The first segment names a root and the rest is resolved with Transform.Find:
        // "Canvas/VolumeSlider" gives the slider, while "Canvas" alone gives the root itself.
        string[] parts = path.Split('/', 2);
        Transform root = roots.FirstOrDefault(r => r.name == parts[0])?.transform;
        return (parts.Length > 1 ? root?.Find(parts[1]) : root)?.gameObject;
    }

    static void Show() {
        // Visits each root and then its descendants depth-first, each parent before its children,
        // in the order they were created.
        foreach (Transform t in roots.SelectMany(r => r.transform.GetComponentsInChildren<Transform>())) {
            TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
            TMP_InputField field = t.GetComponent<TMP_InputField>();
            Image image = t.GetComponent<Image>();
            RawImage raw = t.GetComponent<RawImage>();
            Slider slider = t.GetComponent<Slider>();
            Button button = t.GetComponent<Button>();
            // Objects that are inactive in the hierarchy, or that have none of these components,
            // print nothing.
            if (!t.gameObject.activeInHierarchy || text == null && field == null && image == null && raw == null && slider == null && button == null) {
                continue;
            }
            List<string> parts = new List<string> { PathOf(t) };
            if (text != null && text.enabled) {
                parts.Add("\"" + text.text + "\"");
            }
            if (field != null) {
                parts.Add("\"" + field.text + "\"" + (field.interactable ? "" : " disabled"));
            }
            if (image != null && image.enabled) {
                // A missing sprite or material, or a non-filled type, gives null here, which the
                // Where below drops from the line.
                parts.AddRange(new[] { Hex(image.color), image.sprite?.name, image.material?.name, image.type == Image.Type.Filled ? "fill " + Number(image.fillAmount) : null });
            }
            if (raw != null && raw.enabled) {
                parts.AddRange(new[] { Hex(raw.color), raw.texture?.name, raw.material?.name });
            }
            if (slider != null) {
                parts.Add("value " + Number(slider.value));
            }
            if (button != null && !button.interactable) {
                parts.Add("disabled");
            }
            Console.WriteLine(string.Join(" ", parts.Where(p => p != null)));
        }
    }

    static string PathOf(Transform t) {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static string Hex(Color color) {
        // Each channel is clamped to 0..1, scaled to 255 and rounded to two hex digits: Color(1,
        // 0, 0) gives #FF0000FF, the alpha defaulting to 1.
        return "#" + string.Concat(new[] { color.r, color.g, color.b, color.a }.Select(v => ((int)Math.Round(Math.Clamp(v, 0, 1) * 255)).ToString("X2")));
    }

    static string Number(float value) {
        // At most two decimals and no trailing zeros: 1 prints 1, 0.5 prints 0.5, 0.333 prints
        // 0.33.
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
