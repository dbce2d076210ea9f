/*
 * Audio playback contract: start a file, optionally looping, then stop or pause.
 */
namespace IxvoVel.Helpers
{
    public interface IAudio
    {
        void PlayAudioFile(string fileName, bool loop);
        void PlayerStop();
        void PlayerPause();
        bool PlayerHasSound();

    }
}
