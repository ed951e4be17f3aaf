using AVFoundation;

namespace com.renveto.on
{
    public static class Volume
    {
        /// <summary>
        /// Activates the shared audio session, which the volume view needs.
        /// </summary>
        public static void Init()
        {
            AVAudioSession.SharedInstance().SetActive(true);
        }
    }
}
