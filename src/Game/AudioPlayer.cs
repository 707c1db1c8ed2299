/*
 * Plays positioned one-shot sound effects by cycling round-robin through a serialized set of audio
 * sources.
 */
using UnityEngine;

namespace Elbevo.Game
{
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField] private AudioSource[] sfxSources;
        private int _nextSource;

        public void PlaySFX(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (!clip)
                return;

            var source = sfxSources[_nextSource];
            // Wraps back to 0 after the last source, so with 3 sources the index runs 0, 1, 2, 0;
            // the array needs at least one source.
            _nextSource = (_nextSource + 1) % sfxSources.Length;

            source.transform.position = position;
            source.volume = volume;
            source.PlayOneShot(clip);
        }
    }
}
