/*
 * Holds the AudioPlayer handed over by SetAudioPlayer, which stays null until then.
 */
using Elbevo.Game;
using Elbevo.Services.Interfaces;

namespace Elbevo.Services
{
    public class AudioManager : IAudioManager
    {
        public AudioPlayer AudioPlayer { get; private set; }

        public void SetAudioPlayer(AudioPlayer audioPlayer) => AudioPlayer = audioPlayer;
    }
}
