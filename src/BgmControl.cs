/*
 * Plays looping background music from the clips under Resources Sound/Bgm through one lazily
 * created shared instance, reached only by the static methods. The on/off choice is saved in
 * PlayerPrefs. Turning music back on does not restart it; a later Play call does.
 */
using UnityEngine;

using System.Collections.Generic;


public class BgmControl : MonoBehaviour 
{
	private AudioSource audioSource;
	private bool isOn;
	private bool isInit;
	private string defualtPath = "Sound/Bgm/";
	
	private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	private string playFileName = string.Empty;
	
	
	//////////////////////////////
	//  Singleton Implementate	//
	//////////////////////////////
	private static BgmControl inst = null;
	private static System.Object lockObj = new System.Object();
	/////////////////////////////////
	
	private void InitData()
	{
		if(!isInit)
		{
			isInit = true;
			
			// Stored inverted: 0 or a missing key means on, so music defaults to on.
			isOn = PlayerPrefs.GetInt("BgmControl") == 0 ? true : false;

			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = true;
			
			Object[] bgms = Resources.LoadAll(defualtPath);
			for(int i = 0; i < bgms.Length; i++)
			{
				AudioClip bgmObj = bgms[i] as AudioClip;
				// Clips are keyed by asset name, and two clips sharing a name make Add throw.
				audioClips.Add(bgmObj.name, bgmObj);
			}
		}
	}
	
	private void PlayBgm(string fileName)
	{
		if(!audioClips.ContainsKey(fileName))		return;
		
		//Duplicate
		if(fileName.Equals(playFileName))	return;
		
		//NO Play
		if(!isOn)	return;
		
		// Set only when playback starts, so a name requested while music is off can still start
		// after it is turned on.
		playFileName = fileName;
		
		audioSource.clip = audioClips[fileName];
		audioSource.Play();
	}
	
	private void StopBgm()
	{
		// Clearing the name lets the next Play of the same clip start it again.
		playFileName = string.Empty;
		audioSource.Stop();
	}
	
	private void OnOff()
	{
		isOn = !isOn;
		PlayerPrefs.SetInt("BgmControl", isOn ? 0 : 1);
		
		if(!isOn)
		{
			StopBgm();
		}
	}
	
	public static void Init()
	{
		Inst.InitData();
	}
	
	public static void Play(string fileName)
	{
		Inst.PlayBgm(fileName);
	}
	
	public static void Stop()
	{
		Inst.StopBgm();
	}

	public static void ToggleOnOff()
	{
		Inst.OnOff();
	}

	public static bool IsOn()
	{
		return Inst.isOn;
	}

	public static void SetPitch(float pitch)
	{
		Inst.audioSource.pitch = pitch;
	}
	
	private static BgmControl Inst
	{
		get
		{
			if(inst == null)
			{
				lock(lockObj)
				{
					if(inst == null)
					{
						inst = Factory.MakeBgmControlDontDestroy();
						Inst.InitData();
					}
				}
			}
			
			return inst;
		}
	}
}
