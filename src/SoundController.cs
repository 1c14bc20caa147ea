/*
 * Plays effects on one shared AudioSource. Awake stores the instance for static access, and each
 * call replaces the source's clip and loop flag before playing.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController instance;
    //音效：0 点击，7 胜利
    public AudioClip[] acs;
    public AudioSource source;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySoundEffect(AudioClip clip, bool loop)
    {
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }
}
