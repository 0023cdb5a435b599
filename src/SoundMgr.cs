/*
 * Plays UI and effect sounds on two separate AudioSources, so one of each can sound at once; a new
 * sound on the same source cuts off the one before.
 */
using UnityEngine;

// 영점 앱의 효과음. 클립은 Resources/Sound/<이름> 에서 읽는다.
public class SoundMgr : Singleton<SoundMgr>
{
    public enum eUI_SOUND
    {
        eUI_SOUND_BTN,
        eUI_SOUND_MISS,
    }

    // 0 과 1 은 번갈아 나는 명중음이다.
    public enum eEFT_SOUND
    {
        eEFT_SOUND_HIT1,
        eEFT_SOUND_HIT2,
        eEFT_SOUND_BEEP,
    }

    AudioSource m_uiSource;
    AudioSource m_eftSource;

    void Awake()
    {
        m_uiSource = gameObject.AddComponent<AudioSource>();
        m_eftSource = gameObject.AddComponent<AudioSource>();
        m_uiSource.playOnAwake = false;
        m_eftSource.playOnAwake = false;
    }

    public void Play_UIsound(eUI_SOUND eSound)
    {
        Play(m_uiSource, eSound.ToString());
    }

    public void Play_Eftsound(eEFT_SOUND eSound)
    {
        Play(m_eftSource, eSound.ToString());
    }

    void Play(AudioSource source, string strName)
    {
        // The clip path is the enum member's name, e.g. Sound/eUI_SOUND_BTN, so renaming a member
        // needs the clip renamed too.
        source.clip = Resources.Load<AudioClip>("Sound/" + strName);
        source.Play();
    }
}
