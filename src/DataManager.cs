/*
 * Holds the game's colour palette and sprites and registers itself as StaticManager.dataManager in
 * Awake, so other components can read them from there.
 */
using UnityEngine;

public class DataManager : MonoBehaviour {
    public Config config = new Config();
    public GameResources resources = new GameResources();

    [System.Serializable]
    public class Config {
        public Color bgColor = new Color(0.11f, 0.11f, 0.16f);
        public Color lightBgColor = new Color(0.87f, 0.87f, 0.92f);
        public Color mainColor = new Color(0.95f, 0.55f, 0.1f);
        public Color uncompletedBorderColor = new Color(0.5f, 0.5f, 0.5f);
        public Color completedBorderColor = new Color(0.2f, 0.75f, 0.3f);
        public Color textNormalColor = new Color(0.1f, 0.1f, 0.1f);
        public Color basicUIColor = new Color(1, 1, 1);
        public Color darkBgColor = new Color(0.05f, 0.05f, 0.08f);
        public Color textSemitransparentColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);
        public Color hintColor = new Color(1, 0.85f, 0.3f);
        public Color basicUIShadowColor = new Color(0, 0, 0, 0.3f);

        public Color GetColor(AvailableColors color) {
            string name = color.ToString();
            // The enum member's name with its first letter lowered must match a public field of
            // Config, so a member named MainColor reads mainColor; if no field matches, GetField
            // gives null and the call throws.
            return (Color)GetType().GetField(char.ToLower(name[0]) + name.Substring(1)).GetValue(this);
        }
    }

    [System.Serializable]
    public class GameResources {
        public Sprite highAudioIcon;
        public Sprite lowAudioIcon;
    }

    void Awake() {
        StaticManager.dataManager = this;
    }
}
