/*
 * Keeps the sound and vibration settings panel in step with GameManager's static flags, and checks
 * those flags before any sound, vibration or text-to-speech plays. Start registers one listener
 * per toggle. Each listener writes its flag and swaps the toggle's sprite. Start then loads the
 * saved flags into the toggles, which can fire those listeners. The disable-all flag overrides the
 * others: it makes the other toggles non-interactable and blocks each playback method, while their
 * own flags keep their values.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SoundSetting : MonoBehaviour
{
    public Popup soundPopup;
    public GameObject toggleGroup;

    public Toggle vibrationToggle;
    public Toggle ttsToggle;
    public Toggle disableAllToggle;

    public Toggle backgroundMusicToggle;
    public Toggle effectSoundToggle;
    public Toggle playerTurnSoundToggle;

    public Sprite onSprite;
    public Sprite offSprite;

    [Header("Audio")]
    public AudioClip btnClickClip;


    /// <summary>
    /// Set only by the first SoundSetting whose Start runs; any later instance skips all setup and
    /// registers no listeners.
    /// </summary>
    public static SoundSetting intance;

	void Start ()
	{
        if (intance == null)
        {
            intance = this;
            vibrationToggle.onValueChanged.AddListener((isOn) =>
            {
                GameManager.isVibrationOn = isOn;
                vibrationToggle.GetComponentInChildren<Image>().sprite = !isOn ? offSprite : onSprite;

            });
            ttsToggle.onValueChanged.AddListener((isOn) =>
            {
                GameManager.isTTCEnable = isOn;
                ttsToggle.GetComponentInChildren<Image>().sprite = !isOn ? offSprite : onSprite;
            });

            backgroundMusicToggle.onValueChanged.AddListener((isOn) =>
            {
                GameManager.isBGSound = isOn;
                if (HomeScene.intance != null)
                {
                    HomeScene.intance.UpdateGUI();
                }
                backgroundMusicToggle.GetComponentInChildren<Image>().sprite = !isOn ? offSprite : onSprite;
            });
            effectSoundToggle.onValueChanged.AddListener((isOn) =>
            {
                GameManager.isEffectSound = isOn;
                effectSoundToggle.GetComponentInChildren<Image>().sprite = !isOn ? offSprite : onSprite;
            });
            playerTurnSoundToggle.onValueChanged.AddListener((isOn) =>
            {
                GameManager.isPlayerTurnSound = isOn;
                playerTurnSoundToggle.GetComponentInChildren<Image>().sprite = !isOn ? offSprite : onSprite;
            });

            disableAllToggle.onValueChanged.AddListener(onDisableAll);
            
            
            
            // Assigning isOn fires the listeners above only when the value changes, so a saved
            // value equal to the toggle's scene value leaves its sprite as set in the scene.
            vibrationToggle.isOn = GameManager.isVibrationOn;
            ttsToggle.isOn = GameManager.isTTCEnable;

         
            
            backgroundMusicToggle.isOn = GameManager.isBGSound;
            effectSoundToggle.isOn = GameManager.isEffectSound;
            playerTurnSoundToggle.isOn = GameManager.isPlayerTurnSound;


            disableAllToggle.isOn = GameManager.isDisableAllSound;

            // Called directly because setting disableAllToggle.isOn fires no event when it already
            // matches, so interactability and sprite would otherwise not be applied.
            onDisableAll(GameManager.isDisableAllSound);
        }
	}	
    /// <summary>
    /// Only interactability changes here; the individual flags keep their values, so they take
    /// effect again when disable-all is turned off, and each play method checks isDisableAllSound
    /// itself.
    /// </summary>
    private void onDisableAll(bool disableAll)
    {
        GameManager.isDisableAllSound = disableAll;

        ttsToggle.interactable = !disableAll;
        vibrationToggle.interactable = !disableAll;
      
        backgroundMusicToggle.interactable = !disableAll;
        effectSoundToggle.interactable = !disableAll;
        playerTurnSoundToggle.interactable = !disableAll;
        
         // Sprite is on when disableAll is true, i.e. when all sound is disabled.
         disableAllToggle.GetComponentInChildren<Image>().sprite = !disableAll ? offSprite : onSprite;


        if (HomeScene.intance != null)
        {
            HomeScene.intance.UpdateGUI();
        }
    }

    public void PlayBtnClick()
    {
        playEffectSound(btnClickClip);
    }

    public void ShowSettingPopup()
    {
        soundPopup.Open();
    }

    public void Vibrate()
    {
        if (GameManager.isVibrationOn && !GameManager.isDisableAllSound)
        {
            Handheld.Vibrate();
        }
    }

    public void TTS(string text)
    {
        if (GameManager.isTTCEnable && !GameManager.isDisableAllSound && !text.Trim().Equals(string.Empty))
        {
            ("TTS : " + text).Log();

            // Speech within 5 seconds of lastAppPauseTime is dropped, not postponed: with the
            // pause recorded at 100s, a call at 103s is skipped and one at 106s is spoken.
            if (Time.realtimeSinceStartup - GameManager.lastAppPauseTime < 5f)
            {
                "TTS delay .....".Log();
                return;
            }

            EasyTTSUtil.SpeechAdd(text);
        }
    }

    /// <summary>
    /// The flags and the pause window are checked only when the delay ends, so a setting changed
    /// during the wait still applies.
    /// </summary>
    public void TTS(string text, float delay)
    {
        StartCoroutine(TTSDelay(text, delay));
    }

    IEnumerator TTSDelay(string text, float delay)
    {
        yield return new WaitForSeconds(delay);
        TTS(text);
    }

    public void playEffectSound(AudioClip clip)
    {
        if (clip != null && !GameManager.isDisableAllSound && GameManager.isEffectSound)
        {
            LeanAudio.play(clip);
        }
    }

    public void playEffectSound(AudioClip clip, float delay)
    {
        StartCoroutine(playEffectSoundDelay(clip, delay));
    }

    /// <summary>
    /// The flags are checked before waiting, so a sound queued while enabled still plays after the
    /// delay even if sound is disabled meanwhile.
    /// </summary>
    IEnumerator playEffectSoundDelay(AudioClip clip, float delay)
    {
        if (clip != null && !GameManager.isDisableAllSound && GameManager.isEffectSound)
        {
            yield return new WaitForSeconds(delay);
            LeanAudio.play(clip);
        }

    }

    public void playPlayerTurnSound(AudioClip clip)
    {
        if (clip != null && !GameManager.isDisableAllSound && GameManager.isPlayerTurnSound)
        {
            LeanAudio.play(clip);
        }
    }

}
