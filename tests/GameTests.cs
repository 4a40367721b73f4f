/*
 * Drives the game end to end by passing text commands (click, type, slide, select, wait, show) to
 * Program.Run and checking the console text they print: the scene listing, sounds, logs and opened
 * URLs. xUnit builds a new instance for each test, so each test gets its own ScoreServer on a URL
 * from Program.FreeUrl and a deleted temporary PlayerPrefs file before Program.Load runs, and
 * Dispose stops that server. Tests run one at a time because they share the console, the static
 * Program and StaticManager state, and one prefs file path.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scene through its console commands, with a score server of its own.</summary>
public class GameTests : IDisposable {
    const string Play = "click Canvas/StartPanel/PlayButton";
    const string Levels = "Canvas/LevelPanel/Viewport/Content/";
    const string Pack1 = "click " + Levels + "Pack_01/HeaderPack";
    const string Hint = "click Canvas/GamePanel/Buttons/FirstButtonLine/HintButton";
    const string Back = "click Canvas/HeaderPanel/BackButton";
    const string Continue = "click Canvas/SolutionPanel/Window/ContinueButton";
    /// <summary>
    /// Ends with the white tint and a space, so a test appends a level id to match the thumbnail
    /// listed for that level.
    /// </summary>
    const string Thumbnail = "Canvas/GamePanel/ThumbnailGroup/Thumbnail #FFFFFFFF ";
    const string NameField = "type Canvas/RequestNamePanel/InsertNameField ";
    const string Accept = "click Canvas/RequestNamePanel/AcceptNameButton";
    /// <summary>
    /// Taken per test instance, so each test's ScoreServer listens on its own URL.
    /// </summary>
    readonly string url = Program.FreeUrl();
    readonly ScoreServer server;

    public GameTests() {
        server = new ScoreServer(url);
        // The prefs path is set and its file deleted before Program.Load, so the load finds no
        // saved name, progress or hints.
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "GameTestsPrefs.json");
        File.Delete(PlayerPrefs.file);
        Program.Load(url);
    }

    public void Dispose() { server.Dispose(); }

    /// <summary>
    /// Swaps Console.Out for a fresh StringWriter and returns only what these commands printed; the
    /// console stays redirected afterwards.
    /// </summary>
    static string Run(params string[] commands) {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        foreach (string command in commands) { Program.Run(command); }
        return output.ToString();
    }

    static string Level(int id) { return "click " + Levels + "Pack_01/ContentPack/" + id; }
    static string Guess(string text) { return "type Canvas/GamePanel/InputSolution " + text; }

    [Fact]
    public void LaunchShowsStartScreenNameRequestAndPacks() {
        string start = Run("show");
        Assert.Contains("Canvas/StartPanel/PlayButton", start);
        Assert.Contains("Canvas/StartPanel/NameButton", start);
        // On a first launch the name request is open with Accept disabled and no Cancel button.
        Assert.Contains("Canvas/RequestNamePanel/AcceptNameButton disabled", start);
        Assert.DoesNotContain("CancelNameButton", start);
        string packs = Run(Play, "show");
        Assert.Contains("Canvas/HeaderPanel/Bar/Texts/HeaderUpperText \"Songs solved\"", packs);
        Assert.Contains("Pack_01/HeaderPack/Text \"1. Rock\"", packs);
        Assert.Contains("Pack_03/HeaderPack/Text \"3. Soul\"", packs);
    }

    [Fact]
    public void VolumeSliderSetsVolumeAndIconAndClosesAfterThirtySeconds() {
        string open = Run("click Canvas/VolumeButton", "show");
        Assert.Contains("sound: Click at 1", open);
        Assert.Contains("Canvas/VolumeSlider value 1", open);
        // Slider at 0 gives the LowVolume icon, and 0.5 gives HighVolume.
        Assert.Contains("Canvas/VolumeButton #FFFFFFFF LowVolume", Run("slide Canvas/VolumeSlider 0", "show"));
        Assert.Contains("Canvas/VolumeButton #FFFFFFFF HighVolume", Run("slide Canvas/VolumeSlider 0.5", "wait 29", "show"));
        // 29 plus 2 seconds after the last slide, the slider is no longer listed.
        Assert.DoesNotContain("VolumeSlider", Run("wait 2", "show"));
        // The Click sound plays at the volume set earlier.
        Assert.Contains("sound: Click at 0.5", Run(Play));
    }

    [Fact]
    public void HintsCostPointsAndStopWithoutHintsOrPoints() {
        // Level 3 has a single hint, so the button is disabled after it is bought; hint points go
        // from 3 to 2.
        string single = Run(Play, Pack1, Level(3), Hint, "show");
        Assert.Contains("Hint1/Text \"AC/DC\"", single);
        Assert.Contains("HintButton disabled", single);
        Assert.Equal(2, StaticManager.hintSystem.GetCurrentHints());
        // Two hints on level 1 take the points from 2 to 0, which disables the button.
        string spent = Run(Back, Level(1), Hint, Hint, "show");
        Assert.Contains("Hint2/Text \"1975\"", spent);
        Assert.Contains("HintButton disabled", spent);
        Assert.Equal(0, StaticManager.hintSystem.GetCurrentHints());
        // Bought hints stay revealed on a revisit and cost nothing more.
        string again = Run(Back, Level(1), "show");
        Assert.Contains("Hint2/Text \"1975\"", again);
        Assert.DoesNotContain("Hint3", again);
    }

    [Fact]
    public void BrowseOpensOnePackAtATimeAndGoesBack() {
        string first = Run(Play, Pack1, "show");
        // An unsolved level's cover is listed with Greyscale.
        Assert.Contains("Pack_01/ContentPack/1/Mask/Cover #FFFFFFFF 1 Greyscale", first);
        string second = Run("click " + Levels + "Pack_02/HeaderPack", "show");
        Assert.Contains("Pack_02/ContentPack/4", second);
        Assert.DoesNotContain("Pack_01/ContentPack", second);
        // Clicking the open pack's header again closes it, leaving no pack open.
        Assert.DoesNotContain("ContentPack", Run("click " + Levels + "Pack_02/HeaderPack", "show"));
        Assert.Contains(Thumbnail + "1", Run(Pack1, Level(1), "show"));
        // The first Back returns to the selector with the pack still open; the second returns to
        // the start screen.
        Assert.Contains("Pack_01/ContentPack/1", Run(Back, "show"));
        Assert.Contains("Canvas/StartPanel/PlayButton", Run(Back, "show"));
    }

    [Fact]
    public void GuessFlashesWhenWrongIgnoresEmptyAndSolvesInAnyCase() {
        string wrong = Run(Play, Pack1, Level(1), Guess("Yesterday"), "show");
        Assert.Contains("sound: Error", wrong);
        Assert.Contains("Canvas/GamePanel/WrongEffect #FF0000", wrong);
        // An empty guess plays no sound at all.
        Assert.DoesNotContain("sound", Run(Guess("")));
        // Surrounding spaces and letter case do not stop the guess from solving the level.
        string right = Run(Guess(" bohemian RHAPSODY "), "show");
        Assert.Contains("sound: Completed", right);
        Assert.Contains("Canvas/SolutionPanel/Window/Title/Text \"Bohemian Rhapsody\"", right);
        Assert.Contains("HeaderLowerText \"1\"", right);
        Assert.Contains("Fill #FFFFFFFF fill 0.11", right);
        // After each solve, the first Back leaves the solution panel and the second leaves the
        // game panel.
        string solved = Run(Back, Back, Level(2), Guess("smoke on water"), Back, Back, Level(3), Guess("Back in Black"), Back, Back, "show");
        // Both the pack header and the solved level's entry turn this green.
        Assert.Contains("Pack_01/HeaderPack #33BF4CFF", solved);
        Assert.Contains("Pack_01/ContentPack/1 #33BF4CFF", solved);
        // The trailing newline makes this fail if Greyscale still follows the cover's number.
        Assert.Contains("ContentPack/1/Mask/Cover #FFFFFFFF 1\n", solved);
    }

    [Fact]
    public void ContinueAndPrevNextStayInThePack() {
        // Prev from the first level wraps to the last level of the pack, and Next wraps back.
        Assert.Contains(Thumbnail + "3", Run(Play, Pack1, Level(1), "click Canvas/GamePanel/Buttons/PrevButton", "show"));
        Assert.Contains(Thumbnail + "1", Run("click Canvas/GamePanel/Buttons/NextButton", "show"));
        Assert.Contains(Thumbnail + "2", Run(Guess("Bohemian Rhapsody"), Continue, "show"));
        Assert.Contains(Thumbnail + "3", Run(Guess("Smoke on the Water"), Continue, "show"));
        // Continue after the pack's last level returns to the selector with the pack open, not to
        // the game panel.
        string selector = Run(Guess("Back in Black"), Continue, "show");
        Assert.Contains("Pack_01/ContentPack/2", selector);
        Assert.DoesNotContain("GamePanel", selector);
    }

    [Fact]
    public void SolvedLevelShowsAnswerAndHintsAndOpensTheFullSong() {
        string solved = Run(Play, Pack1, Level(1), Guess("Bohemian Rhapsody"), Back, "show");
        // A solved level shows its answer in a disabled input, shows all three hints, and has no
        // hint button.
        Assert.Contains("Canvas/GamePanel/InputSolution \"Bohemian Rhapsody\" disabled", solved);
        Assert.Contains("Hint3/Text \"A Night at the Opera\"", solved);
        Assert.DoesNotContain("HintButton", solved);
        // Viewing the hints of a solved level leaves all 3 points.
        Assert.Equal(3, StaticManager.hintSystem.GetCurrentHints());
        // The search query joins artist and title words with plus signs.
        Assert.Contains("open url: https://www.youtube.com/results?search_query=Queen+Bohemian+Rhapsody",
            Run("click Canvas/GamePanel/Buttons/FirstButtonLine/PlayFullSongButton"));
    }

    [Fact]
    public void NameRequestNeedsThreeCharactersAndSavesTheCleanName() {
        // "Al" is too short and "Bo @" also stays disabled; "Al @ice" is accepted and saved as
        // "Alice", so only the letters count and are kept.
        Assert.Contains("AcceptNameButton disabled", Run(NameField + "Al", "show"));
        Assert.Contains("AcceptNameButton disabled", Run(NameField + "Bo @", "show"));
        Run(NameField + "Al @ice", "select Canvas/RequestNamePanel/NetworkDropdown 2", Accept);
        Assert.Equal("Alice", StaticManager.databaseManager.GetCurrentUsername());
        Assert.Equal(2, StaticManager.databaseManager.GetCurrentNetwork());
        // Reopened once a name exists, the panel shows Cancel, and Accept is disabled until a
        // valid name is typed again.
        string again = Run("click Canvas/StartPanel/NameButton", "show");
        Assert.Contains("AcceptNameButton disabled", again);
        Assert.Contains("Canvas/RequestNamePanel/CancelNameButton", again);
    }

    [Fact]
    public void ProgressStaysAfterARestart() {
        Run(NameField + "Alice", Accept, Play, Pack1, Level(1), Hint, Back, Level(2), Guess("Smoke on the Water"));
        // Reloading with the same prefs file stands in for a restart.
        Program.Load(url);
        // A saved name means the name request is not shown.
        Assert.DoesNotContain("RequestNamePanel", Run("show"));
        string selector = Run(Play, Pack1, "show");
        Assert.Contains("HeaderLowerText \"1\"", selector);
        // The solved level's cover has no Greyscale after the reload.
        Assert.Contains("ContentPack/2/Mask/Cover #FFFFFFFF 2\n", selector);
        Assert.Contains("Hint1/Text \"Queen\"", Run(Level(1), "show"));
        // The hint bought before the restart is still shown, and the points are still 2.
        Assert.Equal(2, StaticManager.hintSystem.GetCurrentHints());
    }

    [Fact]
    public void HighscoresListPlayersWithScoreBestFirst() {
        // Bob solves level 1 and then names himself on network index 1.
        Run(Play, Pack1, Level(1), Guess("Bohemian Rhapsody"), NameField + "Bob", "select Canvas/RequestNamePanel/NetworkDropdown 1", Accept);
        // Carol's name replaces Bob's on the same device before level 2 is solved.
        Run(Back, Back, Back, "click Canvas/StartPanel/NameButton", NameField + "Carol", Accept, Play, Level(2), Guess("Smoke on the Water"), Back, Back, Back);
        string table = Run("click Canvas/StartPanel/HighscoreButton", "show");
        // Carol's score of 2 ranks above Bob's 1, so she is Line1.
        Assert.Contains("Line1/Name \"Carol\"\nCanvas/HighscorePanel/ScoreTexts/Line1/Score \"2\"", table);
        // Dropdown index 1 is listed with the Network2 icon.
        Assert.Contains("Line2/Name \"Bob\"\nCanvas/HighscorePanel/ScoreTexts/Line2/Score \"1\"\nCanvas/HighscorePanel/ScoreTexts/Line2/Network #FFFFFFFF Network2", table);
        // The fresh server holds only these two players, so there is no third line.
        Assert.DoesNotContain("Line3", table);
        Assert.DoesNotContain("HighscorePanel", Run("click Canvas/HighscorePanel/CloseButton", "show"));
    }

    [Fact]
    public void UnreachableScoreServerIsLoggedAndTheGameGoesOn() {
        // Loads against a URL from Program.FreeUrl that has no ScoreServer.
        Program.Load(Program.FreeUrl());
        string start = Run("wait 1", "show");
        // After a second the failed sync is logged and the highscore button is hidden, but solving
        // still works.
        Assert.Contains("log: Scores could not be synced", start);
        Assert.DoesNotContain("HighscoreButton", start);
        Assert.Contains("sound: Completed", Run(Play, Pack1, Level(1), Guess("Bohemian Rhapsody")));
    }
}
