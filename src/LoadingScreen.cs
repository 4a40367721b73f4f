/*
 * Registers itself as StaticManager.loadingScreen in Awake and does nothing else.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
    void Awake() {
        StaticManager.loadingScreen = this;
    }
}
