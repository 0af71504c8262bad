/*
 * Plays named sound effects and background music on two separate AudioSources. The on/off choice
 * for each is persisted through MyPlayerPrefs. Awake builds the name-to-clip map and restores both
 * flags, defaulting to enabled. Music changes run as coroutines that fade out, pause, swap the
 * clip and fade back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource bgmSource;
    public AudioSource source;
    public AudioClip[] clips;
    public AudioClip mainBGM;
    public AudioClip gameBGM;

    Dictionary<string, AudioClip> name2Clip;

    static SoundManager instance;
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Finds an existing scene object and creates none, so this stays null when no
                // SoundManager is present.
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }
            return instance;
        }
    }

    public bool isBgmEnabled = true;
    public bool isSfxEnabled = true;

    // Use this for initialization
    void Awake()
    {
        name2Clip = new Dictionary<string, AudioClip>();
        foreach (AudioClip clip in clips)
        {
            // Dictionary.Add throws on a repeated key, so every clip in clips needs a distinct
            // name.
            name2Clip.Add(clip.name, clip);
        }

        // A missing key returns 1, so on first run both music and effects start enabled.
        isBgmEnabled = MyPlayerPrefs.GetInt("isBgmEnabled", 1) == 1;
        isSfxEnabled = MyPlayerPrefs.GetInt("isSfxEnabled", 1) == 1;

        // Reapplies the mute state and writes the loaded values back to the prefs.
        SetBgmEnable(isBgmEnabled);
        SetSfxEnable(isSfxEnabled);
    }

    public void PlaySound(string soundName)
    {
        // Unknown names are ignored silently rather than throwing.
        if (name2Clip.ContainsKey(soundName) == false)
            return;

        // PlayOneShot lets effects overlap on the single source.
        source.PlayOneShot(name2Clip[soundName]);
    }

    public void PauseBGM()
    {
        bgmSource.Pause();
    }
    public void ResumeBGM()
    {
        bgmSource.Play();
    }
    public void StopBGM()
    {
        // The fade only lowers the volume; the clip keeps playing silently until IPlayBGM raises
        // it again.
        StartCoroutine(IStopBGM());
    }
    IEnumerator IStopBGM()
    {
        while (bgmSource.volume > 0)
        {
            // Drops 2 units per second, so full volume reaches zero in about half a second.
            bgmSource.volume -= Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }
        bgmSource.volume = 0;
    }

    public void PlayBGM( bool isMain )
    {
        StartCoroutine(IPlayBGM(isMain));
    }
    IEnumerator IPlayBGM(bool isMain)
    {
        while (bgmSource.volume > 0)
        {
            // Fades at 1 unit per second, so about one second from full volume to silence.
            bgmSource.volume -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(.5f);

        bgmSource.clip = isMain ? mainBGM : gameBGM;
        bgmSource.Play();
        // Fades in at the same rate, reaching full volume about a second after the new clip
        // starts.
        while (bgmSource.volume < 1)
        {
            bgmSource.volume += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        bgmSource.volume = 1;
    }

    public void SetBgmEnable(bool enable)
    {
        // Muting rather than stopping keeps the music playing silently, so it is audible again as
        // soon as it is unmuted.
        bgmSource.mute = enable == false;
        MyPlayerPrefs.SetInt("isBgmEnabled", enable ? 1 : 0, true);
        isBgmEnabled = enable;
    }

    public void SetSfxEnable(bool enable)
    {
        source.mute = enable == false;
        MyPlayerPrefs.SetInt("isSfxEnabled", enable ? 1 : 0, true);
        isSfxEnabled = enable;
    }
}
