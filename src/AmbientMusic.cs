using System.Linq;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class AmbientMusic : MonoBehaviour
{
    public static AmbientMusic instance;

    public AudioClip[] audioClips;

    public FixedSceneMusic[] fixedSceneMusic;

    AudioSource source;

    float timer;

    /// <summary>
    /// Only the first instance keeps the static reference; a duplicate is destroyed with its
    /// GameObject, so no copy piles up across scene loads.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);

        source = gameObject.GetComponent<AudioSource>();
    }

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;
        }
        else
        {
            // Picks a new clip once the current one has played out; F3 skips to the next clip
            // straight away.
            nextAudioClip();
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            nextAudioClip();
        }

        // Volume is re-read every frame so settings changes apply live.
        source.volume = Settings.musicVolume;
    }

    void nextAudioClip()
    {
        // No music starts in the loading scene; the timer stays expired, so a clip is chosen on
        // the first frame after it.
        if (SceneManager.GetActiveScene().name == "LoadingScene")
            return;

        try
        {
            AudioClip c = audioClips[new System.Random().Next(0, audioClips.Length)];

            // A scene listed in fixedSceneMusic overrides the random pick; a null clip there means
            // silence, checked again every 5 seconds.
            if (fixedSceneMusic.FirstOrDefault(n => n.sceneName == SceneManager.GetActiveScene().name) != null)
            {
                c = fixedSceneMusic.FirstOrDefault(n => n.sceneName == SceneManager.GetActiveScene().name).clip;

                if (c == null)
                {
                    timer = 5;
                    source.Stop();
                    return;
                }
            }

            source.clip = c;
            timer = c.length;

            source.Play();
        }
        catch
        {
            Debug.LogWarning("Ambient Music Error occured, try again to set clip in 30 seconds");
            // Any failure, such as an empty audioClips array, retries after 30 seconds; the timer
            // waits for that retry, so Update does not try again every frame.
            timer = Mathf.Infinity;
            Invoke("nextAudioClip", 30);
        }
    }

    void OnLevelWasLoaded()
    {
        // Only switches on load when the scene has a fixed clip different from the one playing;
        // other scenes keep the current track.
        if (fixedSceneMusic.FirstOrDefault(n => n.sceneName == SceneManager.GetActiveScene().name) != null)
        {
            if (fixedSceneMusic.FirstOrDefault(n => n.sceneName == SceneManager.GetActiveScene().name).clip !=
                source.clip)
                nextAudioClip();
        }
    }

    [Serializable]
    public class FixedSceneMusic
    {
        public string sceneName;

        public AudioClip clip;
    }
}
