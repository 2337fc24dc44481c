/*
 * Shares screen sizes from 240 to 2160, the suffix "P", and a call that plays the system asterisk
 * sound.
 */
using System.Media;
using TaskManager;

namespace VideoConverter
{
    public static class Global
    {
        public static readonly int[] WidthScreens = { 240, 360, 480, 720, 1080, 1440, 2160 };

        public const string sMpeg4DimSuffix = "P";

        public static void PlayStartSound(MediaInfo mediaInfo)
        {
            SystemSounds.Asterisk.Play();
        }
    }
}
