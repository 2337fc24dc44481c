/*
 * Holds probed facts about the owner's current file, together with subtitle settings. Read resets
 * the numbers to zero and returns early when the file is missing. Otherwise it takes the size from
 * the file system and runs ffprobe for the first video stream's width and height and the container
 * duration. ffprobe prints these as "key=value" lines.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace TaskManager
{
    public class MediaInfo
    {
        private readonly BaseItem owner;

        public MediaInfo(BaseItem owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The path follows the owner's FileName, so after a conversion changes it, Read probes the
        /// new file.
        /// </summary>
        public string FilePath => owner.FileName;

        public string SubtitlesPath { get; set; }

        public string Requirement { get; set; }

        public bool EnableHardSubs { get; set; }

        /// <summary>
        /// For "C:\v\clip.mp4" this gives "MP4".
        /// </summary>
        public string OutputExtension => Path.GetExtension(FilePath).TrimStart('.').ToUpper();

        public long Duration { get; private set; }

        public long Size { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void Read()
        {
            Duration = Size = Width = Height = 0;
            if (!File.Exists(FilePath))
                return;

            Size = new FileInfo(FilePath).Length;

            ProcessStartInfo info = new ProcessStartInfo("ffprobe", $"-v error -select_streams v:0 -show_entries stream=width,height:format=duration -of default=noprint_wrappers=1 \"{FilePath}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process ffprobe = Process.Start(info))
            {
                string line;
                while ((line = ffprobe.StandardOutput.ReadLine()) != null)
                {
                    string[] pair = line.Split('=');
                    // Invariant culture lets "12.48" parse under any locale. Values such as "N/A"
                    // fail to parse and leave the field at 0.
                    if (pair.Length != 2 || !double.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                        continue;

                    if (pair[0] == "width")
                        Width = (int)value;
                    else if (pair[0] == "height")
                        Height = (int)value;
                    else if (pair[0] == "duration")
                        Duration = (long)System.Math.Round(value);
                }
                // The wait comes after standard output has been read to its end, so ffprobe never
                // blocks on a full pipe.
                ffprobe.WaitForExit();
            }
        }
    }
}
