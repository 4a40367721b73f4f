/*
 * Holds one static reference per manager component, filled in by those components (UIController
 * sets its own in Awake), so scripts reach each other directly; AvailableColors names palette
 * entries.
 */
using UnityEngine;

public enum AvailableColors { BgColor, lightBgColor, MainColor, UncompletedBorderColor, CompletedBorderColor, TextNormalColor, BasicUIColor, DarkBgColor, TextSemitransparentColor, HintColor, BasicUIShadowColor}

public static class StaticManager  {
    public static DataManager dataManager;
    public static AudioController audioController;
    public static UIController uiController;
    public static LanguageManager lang;
    public static HintSystem hintSystem;
    public static LoadingScreen loadingScreen;
    public static DatabaseManager databaseManager;
}
