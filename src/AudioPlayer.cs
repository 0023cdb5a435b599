using System.Text;
using UnityEngine;
using static Define;

/// <summary>
/// Holds one child object per loaded group, named after the group, with one AudioSource per clip in
/// it.
/// </summary>
public class AudioPlayer : SingletonA<AudioPlayer>
{
    /// <summary>
    ///  AudioPlayer 생성자
    /// </summary>
    private AudioPlayer()
    {
        // A scene object named "AudioPlayer" must exist when Instance is first used, since every
        // group is parented under it.
        m_goAudioPlayer = GameObject.Find("AudioPlayer");
        m_strBuilder = new StringBuilder();
    }

    private GameObject m_goAudioPlayer;
    private StringBuilder m_strBuilder;
    private AudioSource audioSourceBGM;

    /// <summary>
    /// AudioPlayer 메모리 해제 함수
    /// </summary>
    public void Release()
    {
        m_strBuilder = null;
    }

    /// <summary>
    /// 사운드 로딩 함수
    /// </summary>
    /// <param name="groupName"> 사운드 그룹이름 </param>
    public void Load(string groupName)
    {
        // Setting Length to 0 reuses the builder, giving a path such as "Audio/BGM" under a
        // Resources folder.
        m_strBuilder.Length = 0;
        m_strBuilder.Append("Audio/");
        m_strBuilder.Append(groupName);
        object[] arrayClip = Resources.LoadAll(m_strBuilder.ToString());
        // An empty or missing folder creates no group, so later Play, Stop and IsPlaying calls on
        // it find nothing and do nothing.
        if (arrayClip.Length == 0)
        {
            return;
        }

        GameObject goAudioGroup = new GameObject();
        goAudioGroup.name = groupName;

        foreach (object clip in arrayClip)
        {
            AudioSource audioSource = goAudioGroup.AddComponent<AudioSource>();

            audioSource.playOnAwake = false;
            audioSource.clip = clip as AudioClip;
        }

        MHGameObjectManager.AddChild(m_goAudioPlayer, goAudioGroup);
    }

    /// <summary>
    ///  사운드(audioSource)를 찾아주는 처리를 하는 함수
    /// </summary>
    /// <param name="groupName"> 사운드 그룹이름 </param>
    /// <param name="soundName"> 사운드 이름 </param>
    /// <returns></returns>
    public AudioSource FindAudioSource(string groupName, string soundName)
    {
        // Find only looks at direct children, so the group must have been added by Load. The first
        // source whose clip name matches wins.
        Transform tfGroup = this.m_goAudioPlayer.transform.Find(groupName);

        if (null != tfGroup)
        {
            AudioSource[] list = tfGroup.gameObject.GetComponents<AudioSource>();

            foreach (AudioSource source in list)
            {
                if (source.clip.name == soundName)
                {
                    return source;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// AudioSource를 입력받아 사운드를 재생시키는 함수
    /// </summary>
    /// <param name="audioSource"> 오디오 소스 </param>
    /// <param name="loop"> 루프 여부 </param>
    public void Play(AudioSource audioSource, bool loop)
    {
        audioSource.loop = loop;
        audioSource.Play();
    }

    internal float fEffectVolume = 1f;
    internal float fBGMVolume;
    /// <summary>
    /// 사운드 이름으로 사운드를 찾아 재생시키는 함수
    /// </summary>
    /// <param name="groupName"> 사운드 그룹이름 </param>
    /// <param name="soundName"> 사운드 이름 </param>
    /// <param name="loop"> 루프 여부 </param>
    public void Play(string groupName, string soundName, bool loop = false)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);

        if (null == audioSource)
        {
            return;
        }

        // Only the "BGM" group is remembered for SetBGMVolume. Effect volume is applied only when
        // a sound starts, so later changes to fEffectVolume do not reach sounds already playing.
        if (!groupName.Equals("BGM"))
        {
            audioSource.volume = fEffectVolume;
        }
        else
        {
            if (audioSourceBGM != null)
            {
                audioSourceBGM = null;
            }

            audioSourceBGM = audioSource;
            audioSourceBGM.volume = fBGMVolume;
        }

        Play(audioSource, loop);
    }

    /// <summary>
    /// AudioSource를 입력받아 멈추게 하는 함수
    /// </summary>
    /// <param name="audioSource"> 오디오 소스 </param>
    public void Stop(AudioSource audioSource)
    {
        audioSource.Stop();
    }

    /// <summary>
    /// 그룹 이름과 사운드 이름으로 사운드를 찾아 멈추게 하는 함수
    /// </summary>
    /// <param name="groupName"> 사운드 그룹이름 </param>
    /// <param name="soundName"> 사운드 이름 </param>
    public void Stop(string groupName, string soundName)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);

        if (null == audioSource)
        {
            return;
        }

        Stop(audioSource);
    }

    /// <summary>
    /// 그룹 이름과 사운드 이름으로 현재 플레이중인 사운드인지 확인하는 함수
    /// </summary>
    /// <param name="groupName"> 사운드 그룹이름 </param>
    /// <param name="soundName"> 사운드 이름 </param>
    /// <returns></returns>
    public bool IsPlaying(string groupName, string soundName)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);

        if (null == audioSource)
        {
            return false;
        }

        return audioSource.isPlaying;
    }

    /// <summary>
    /// 현재 재생 되고있는 BGM 크기 조정
    /// </summary>
    /// <param name="vol">볼륨 값 (0.00 ~ 1.00)</param>
    public void SetBGMVolume(float vol)
    {
        // The volume is kept even with no BGM yet, and it is applied the next time a BGM sound
        // plays.
        fBGMVolume = vol;
        if (audioSourceBGM != null)
        {
            audioSourceBGM.volume = vol;
        }
    }
}
