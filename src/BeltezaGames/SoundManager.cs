using UnityEngine;

namespace BeltezaGames
{
    /// <summary>
    /// Plays music on the AudioSource of this object
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Background music
        /// </summary>
        public AudioClip background;

        private AudioSource musicSource;

        /// <summary>
        /// Plays clip as the music, replacing the one playing
        /// </summary>
        public void PlayMusic(AudioClip clip, bool loop)
        {
            if (musicSource == null) musicSource = GetComponent<AudioSource>();
            musicSource.clip = clip;
            musicSource.loop = loop;
            musicSource.Play();
        }

        /// <summary>
        /// Stops the music
        /// </summary>
        public void StopMusic()
        {
            if (musicSource != null) musicSource.Stop();
        }
    }
}
