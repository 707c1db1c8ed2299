/*
 * Hands the service the AudioPlayer component built in the scene.
 */
using Elbevo.Game;

namespace Elbevo.Services.Interfaces
{
    public interface IAudioManager
    {
        void SetAudioPlayer(AudioPlayer audioPlayer);
    }
}
