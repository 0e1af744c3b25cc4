/*
 * Plays named audio clips through two Unity AudioSources. Start builds a name-to-clip dictionary
 * from the inspector array, so OncePlay and LoopPlay can find clips only after Start has run.
 * OncePlay uses the main source when it is idle and the assist source otherwise. LoopPlay, Play,
 * Pause, Stop and SetAudioMute act only on the main source. Awake stores the scene's instance in a
 * static field that Instance returns.
 */
using UnityEngine;
using System.Collections.Generic;
public class AudioManger : MonoBehaviour
{

    #region public fields

    [SerializeField]
    public AudioClip[] m_audioClips;

    #endregion

    #region private fields

    private static AudioManger _instance;

    [SerializeField]
    private AudioSource m_audioSource;

    [SerializeField]
    private AudioSource m_audioSourceAssist;

    /// <summary>
    /// Keyed by each clip's name, so two clips with the same name in m_audioClips make Add throw in
    /// Start.
    /// </summary>
    Dictionary<string, AudioClip> m_audioClipsDic;

    #endregion

    #region public properties

    public static AudioManger Instance
    {
        get {
            if (_instance == null)
            {
                _instance = new AudioManger();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Each Awake overwrites the static field, so the last instance to wake is the one Instance
        // returns.
        _instance = this;
    }


    void Start()
    {
        m_audioClipsDic = new Dictionary<string, AudioClip>();
        m_audioClipsDic.Clear();
        // The dictionary is filled only when the main source is assigned. Without it the
        // dictionary stays empty, and every play request logs the missing-clip message.
        if (m_audioSource)
        {
            for (int i = 0; i < m_audioClips.Length; i++)
            {
                m_audioClipsDic.Add(m_audioClips[i].name,m_audioClips[i]);
            }
        }
    }

    /// <summary>
    /// 播放一次
    /// </summary>
    /// <param name="clipName"></param>
    public void OncePlay(string clipName, float volume = 1)
    {
        if (m_audioClipsDic.ContainsKey(clipName))
        {
            if (m_audioSource)
            {
                // A one-shot requested while the main source is busy goes to the assist source. If
                // that one is also playing, its clip is replaced and restarted.
                if (!m_audioSource.isPlaying)
                {
                    m_audioSource.clip = m_audioClipsDic[clipName];
                    m_audioSource.volume = volume;
                    m_audioSource.loop = false;
                    m_audioSource.Play();
                }
                else
                {
                    m_audioSourceAssist.clip = m_audioClipsDic[clipName];
                    m_audioSourceAssist.volume = volume;
                    m_audioSourceAssist.loop = false;
                    m_audioSourceAssist.Play();
                }
            }
            else
            {
                Debug.Log("找不到播放器！:");
            }
        }
        else
        {
            Debug.Log("当前播放列表中不存在要播放的音频文件！！！");
        }
    }

    /// <summary>
    /// 循环播放
    /// </summary>
    /// <param name="clipName"></param>
    public void LoopPlay(string clipName,float volume = 1)
    {
        if (m_audioClipsDic.ContainsKey(clipName))
        {
            if (m_audioSource)
            {
                // Setting the clip and calling Play restarts the main source, which cuts off any
                // one-shot playing on it.
                m_audioSource.clip = m_audioClipsDic[clipName];
                m_audioSource.volume = volume;
                m_audioSource.loop = true;
                m_audioSource.Play();
            }
        }
        else
        {
            Debug.Log("当前播放列表中不存在要播放的音频文件！！！");
        }
    }

    public void Play()
    {
        if (m_audioSource)
        {
            m_audioSource.Play();
        }
    }

    public void Pause()
    {
        if (m_audioSource)
        {
            m_audioSource.Pause();
        }
    }

    public void Stop()
    {
        if (m_audioSource)
        {
            m_audioSource.Stop();
        }
    }
    /// <summary>
    /// 设置主音效的静音
    /// </summary>
    public void SetAudioMute()
    {
        // The "AudioVolume" key defaults to 1 when it is unset. Only a stored 0 mutes the source;
        // any other value unmutes it.
        int audioState = PlayerPrefs.GetInt("AudioVolume", 1);
        if (m_audioSource)
        {
            if (audioState == 0)
            {
                m_audioSource.mute = true;
                Debug.Log("播放器状态:静音");
            }
            else
            {
                m_audioSource.mute = false;
                Debug.Log("播放器状态:正常");
            }
        }
    }
    #endregion

    #region private methods

    void Update()
    {
    }


    #endregion




}
