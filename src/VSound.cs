/*
 * Each Play makes a new GameObject whose AudioSource holds a fresh one-sample clip named after the
 * sound. DestroyAllSounds removes the objects of every active AudioSource.
 */
using UnityEngine;

public static class VSound
{
    public static void Play(string name, bool loop = false, float pitch = 1f)
    {
        var source = new GameObject("sound_" + name).AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name, 1, 1, 44100, false);
        source.loop = loop;
        source.pitch = pitch;
        source.Play();
    }

    public static void Click()
    {
        Play("click");
    }

    public static void DestroyAllSounds()
    {
        foreach (var source in Object.FindObjectsOfType<AudioSource>()) Object.Destroy(source.gameObject);
    }
}
