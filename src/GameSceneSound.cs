using System.Collections.Generic;
using UnityEngine;

public enum EGameSceneSound
{
    ButtonClick,
    ShotRiffle,
    ZombieDead,
    ExploderWalk,
    ExploderCharging,
    ExploderExplosion,
    TruckRush,
    TruckCharge,
    TruckExplosion,
    DestroyTower,
}

/// <summary>
/// The game scene's sounds, a clip per EGameSceneSound: one-shots on one source, each looping sound on
/// a source of its own so that it can be stopped.
/// </summary>
public class GameSceneSound : SceneSingleton<GameSceneSound>
{
    public AudioClip[] clips;
    public AudioSource oneShotSource;
    readonly Dictionary<EGameSceneSound, AudioSource> loopSources = new Dictionary<EGameSceneSound, AudioSource>();

    public void PlaySound(EGameSceneSound sound, bool loop = false)
    {
        AudioClip clip = clips[(int)sound];
        if (!loop)
        {
            oneShotSource.PlayOneShot(clip);
            return;
        }

        AudioSource source;
        if (!loopSources.TryGetValue(sound, out source))
        {
            loopSources[sound] = source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
    }

    public void StopSound(EGameSceneSound sound)
    {
        AudioSource source;
        if (loopSources.TryGetValue(sound, out source))
        {
            source.Stop();
        }
    }
}
