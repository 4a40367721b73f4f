/*
 * Plays sound effects as one-shots through the AudioSource on the same object, picking each clip
 * by its SFXList value, and sets the global volume while telling the UI controller to refresh its
 * volume icon.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
    public enum SFXList { Click, Completed, Error, ChkOn, ChkOff }
    /// <summary>One clip a SFXList value, in its order.</summary>
    public AudioClip[] clips;
    AudioSource source;

    void Awake() {
        StaticManager.audioController = this;
        // Taken in Awake, so the AudioSource only has to exist on this object by the time Awake
        // runs.
        source = GetComponent<AudioSource>();
    }

    public void PlaySfx(SFXList sfx) {
        source.PlayOneShot(clips[(int)sfx]);
    }

    public void PlayChkSfx(bool on) {
        PlaySfx(on ? SFXList.ChkOn : SFXList.ChkOff);
    }

    public void SetVolume(float volume) {
        AudioListener.volume = volume;
        StaticManager.uiController.ApplyVolumeIcon(volume);
    }
}
