/*
 * Plays short sound effects loaded from Resources under Sound/Sfx, keyed by clip name. The first
 * Inst access builds the persistent object, reads the on/off setting from PlayerPrefs, adds one
 * AudioSource and loads every clip. Each clip has a cooldown: a play request that arrives within
 * idleTime of the last play is dropped. ToggleOnOff flips the setting and saves it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxControl : MonoBehaviour
{
    private static SfxControl inst = null;
    private static System.Object lockObj = new System.Object();

    private AudioSource audioSource;
    private bool isOn;
    private bool isInit = false;
    private string defualtPath = "Sound/Sfx/";
    private float defaultIdleTime = 0.05f;

    private Dictionary<string, ClipData> audioClips = new Dictionary<string, ClipData>();

    public static void Play(string fileName)
    {
        Inst.PlaySfx(fileName);
    }

    public static void SetIdleTime(string fileName, float idleTime)
    {
        Inst.SetSfxIdleTime(fileName, idleTime);
    }

    public static void ToggleOnOff()
    {
        Inst.OnOff();
    }

    public static bool IsOn()
    {
        return Inst.isOn;
    }


    private void InitData()
    {
        if(!isInit)
        {
            isInit = true;
            // A stored 0 means on, so when no key exists and GetInt returns 0, sound starts on.
            if (PlayerPrefs.GetInt(GetType().ToString()) == 0) isOn = true;
            else isOn = false;

            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.loop = false;
            
            Object[] audios = Resources.LoadAll(defualtPath);
            for (int i = 0; i < audios.Length; i++)
            {
                ClipData data = new ClipData();
                data.nextPlayTime = 0;
                data.idleTime = defaultIdleTime;
                data.audioClip = audios[i] as AudioClip;

                // Keys are asset names, which Play's fileName must match exactly; Add throws on a
                // duplicate name.
                audioClips.Add(data.audioClip.name, data);
            }


        }
    }


    void PlaySfx(string fileName)
    {
        // Unknown names, and any name while sound is off, are ignored silently.
        if (!audioClips.ContainsKey(fileName)) return;

        if (!isOn) return;
        // With the default 0.05 s, a play at 10.00 sets the next allowed time to 10.05, so a
        // request at 10.03 is dropped. Real time is used, so Time.timeScale has no effect.
        if (audioClips[fileName].nextPlayTime < Time.realtimeSinceStartup)
        {
            audioSource.PlayOneShot(audioClips[fileName].audioClip);
            audioClips[fileName].nextPlayTime = Time.realtimeSinceStartup + audioClips[fileName].idleTime;
        }
    }

    void SetSfxIdleTime(string fileName, float idleTime)
    {
        if (!audioClips.ContainsKey(fileName)) return;
        audioClips[fileName].idleTime = idleTime;
    }

    void OnOff()
    {
        isOn = !isOn;
        // Stores the inverse of isOn (0 for on), matching how InitData reads the setting.
        PlayerPrefs.SetInt(GetType().ToString(), isOn ? 0 : 1);
    }



    private class ClipData
    {
        public float nextPlayTime;
        public float idleTime;
        public AudioClip audioClip;

        public ClipData()
        {
            nextPlayTime = 0;
            audioClip = new AudioClip();
        }
    }

    private static SfxControl Inst
    {
        get
        {
            if (inst == null)
            {
                lock (lockObj)
                {
                    if (inst == null)
                    {
                        inst = Factory.MakeSfxControlDontDestroy();
                        inst.InitData();
                    }
                }
            }
            return inst;
        }
    }
}
