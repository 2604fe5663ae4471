/*
 * Plays sound effects and one background track through two AudioSources, caching loaded clips in a
 * Hashtable keyed by resource name. A clip missing from the cache is loaded by a
 * ResourceManager.inst.LoadSound coroutine. Its name is held in mLoadingList until the callback
 * stores and plays the clip. The on/off flags for effects and music are persisted through
 * SqliteManager when set. Start publishes the instance in instObj and keeps it across scene loads.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{
  public static MusicManager instObj;
  public AudioSource _EffectMusic;
  public AudioSource _BackgroundMusic;
  private string backMusic;
  private Hashtable sounds = new Hashtable();
  /// <summary>
  /// Names whose load is in flight; a request for one of them is dropped rather than queued, so one
  /// clip is not loaded twice at once.
  /// </summary>
  private List<string> mLoadingList = new List<string>();  
    // Start is called before the first frame update
    void Start()
    {
        instObj = this;
        DontDestroyOnLoad(gameObject);
    }
    
    void OnDestroy()
    {
    }

    void Add(string key, AudioClip value)
    {
        // Hashtable's indexer yields null for a missing key, so this guard keeps Add from throwing
        // on duplicates and keeps null clips out.
        if (sounds[key] != null || value == null)
        {
            return;
        }
        sounds.Add(key, value);
    }

    AudioClip Get(string key)
    {
        if (sounds[key] == null)
        {
            return null;
        }
        return sounds[key] as AudioClip;
    }

    public bool CanPlayBackSound()
    {
        string CanPlayKey = Const.AppPrefix + "BackSound";
        // A missing key reads as 1, so background sound defaults to enabled.
        int CanPlayValue = PlayerPrefs.GetInt(CanPlayKey, 1);
        return CanPlayValue == 1;
    }
    
    bool openSound = true;
    
    public  bool isOpenSound
    {
        get { return openSound; }
        set
        {
            openSound = value;            
            SqliteManager.Instance.UpdateUserSound(value);
        }
    }
    
    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="name">音效名</param>
    public  void PlaySound(string name,bool canPlay = true) {
        
        if (mLoadingList.Contains(name) ) {
			return;
        }
        
        if (!openSound)
        {
            return;
        }

        AudioClip clip = Get(name);

        if (clip  == null)
        {
                mLoadingList.Add(name);
                StartCoroutine(ResourceManager.inst.LoadSound(name, delegate (AudioClip remoteResource) {
                    Add(name, remoteResource);
                    mLoadingList.Remove(name);
                    _EffectMusic.PlayOneShot(remoteResource);
                }));
        }
        else
        {
            _EffectMusic.PlayOneShot(clip);
        }
    }
    
    
   bool openMusic = true;
    
  public bool isOpenMusic
    {
        get { return openMusic; }
        set
        {
            openMusic = value;
            // Re-runs PlayBackground on the remembered track, which stops playback and restarts it
            // only when the flag is now true.
            PlayBackground(backMusic);
            SqliteManager.Instance.UpdateUserMusic(value);
        }
    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="name">音乐名</param>
    public  void PlayBackground(string name) {
		if (name == null)return;
        
        string tmp=backMusic;
        backMusic = name;
		_BackgroundMusic.Stop();
        // Switching to a different track evicts the old clip, so only the current background clip
        // stays cached; replaying the same name keeps it.
        if (tmp!=null && tmp!=backMusic) {
            sounds.Remove(tmp);
        }
       
		if (openMusic) {
            
			if (mLoadingList.Contains(name) ) {
				return;
			}

            AudioClip clip = Get(name);
            
            if (clip==null) {
                mLoadingList.Add(name);
                StartCoroutine(ResourceManager.inst.LoadSound(name, delegate (AudioClip remoteResource) {
                    Add(name, remoteResource);
                    mLoadingList.Remove(name);
                    // A track changed or music turned off meanwhile is not played.
                    if (openMusic && name == backMusic) {
                        _BackgroundMusic.clip = remoteResource ;
                        _BackgroundMusic.Play();
                    }

			    }));
            }else {
                _BackgroundMusic.clip=clip;
                _BackgroundMusic.Play();
            }
		}
    }
    /// <summary>
    /// 停止播放背景音乐
    /// </summary>
    public   void StopBackground() {
		_BackgroundMusic.Stop();
        // Evicts the clip, so the next PlayBackground of this name loads it again.
        sounds.Remove(backMusic);
    }
	public   void PauseBackground() {
		// Pause keeps the playback position that UnPause resumes from.
		_BackgroundMusic.Pause();
	}
	public   void ResumeBackground() {
		_BackgroundMusic.UnPause();
	}
    
   public bool CanPlaySoundEffect() {
      string CanPlayKey = Const.AppPrefix + "SoundEffect";
      int CanPlayValue = PlayerPrefs.GetInt(CanPlayKey, 1);
      return CanPlayValue == 1;
   }

}
