// Stand-in for the sound library (EazyTools.SoundManager). There is no audio device here: each
// call prints the clip's name, so a run shows which sound played.
using UnityEngine;

namespace EazyTools.SoundManager
{
    public static class SoundManager
    {
        public static float globalMusicVolume = 1;
        public static float globalUISoundsVolume = 1;

        public static void PlayMusic(AudioClip clip, float volume, bool loop, bool persist) => Play("music", clip);
        public static void PlaySound(AudioClip clip) => Play("sound", clip);
        public static void PlayUISound(AudioClip clip, float volume) => Play("ui sound", clip);

        private static void Play(string kind, AudioClip clip) => Debug.Log(kind + ": " + clip?.name);
    }
}
