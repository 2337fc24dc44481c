/*
 * Converts a media task's file to its target format by running ffmpeg, and reports progress
 * through the Notify event. Start picks an output path that does not exist yet, launches the
 * process and raises Started on the caller's thread. A background thread then reads ffmpeg's
 * progress lines and raises Progress, and Completed on success, from that thread. Handlers must
 * therefore marshal to the UI themselves. Cancel requires that Start ran first, because it uses
 * the process Start created. It kills the process, deletes the partial output and sets the task to
 * Idle.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TaskManager
{
    public enum ConvertEvent
    {
        Started,
        Progress,
        Completed
    }

    public class ConvertProgressInfo
    {
    }

    public delegate void ConvertNotifyHandler(MediaConverter converter, ConvertEvent convertEvent, int position, int total, ConvertProgressInfo info);

    public class MediaConverter
    {
        private readonly MediaTaskItem task;
        private Process ffmpeg;
        private string outputFile;
        /// <summary>
        /// Cancel writes this flag on the caller's thread and the reader thread reads it.
        /// </summary>
        private volatile bool cancelled;

        public MediaConverter(MediaTaskItem task)
        {
            this.task = task;
        }

        public event ConvertNotifyHandler Notify;

        public void Start()
        {
            string source = task.FileName;
            string extension = task.SrcTarget.Format.GetExtension();
            string name = Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source));
            outputFile = name + extension;
            // Converting "clip.mp4" to AVI yields "clip.avi", or "clip(1).avi" when that exists.
            // Converting "clip.avi" to AVI always yields at least "clip(1).avi", since the source
            // itself exists. The output path never exists yet, so ffmpeg is never asked whether to
            // overwrite it.
            for (int n = 1; File.Exists(outputFile); n++)
                outputFile = $"{name}({n}){extension}";

            // -progress pipe:1 writes key=value progress lines to standard output, which
            // ReadProgress parses; -nostdin keeps ffmpeg from reading console input.
            ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-nostdin -v error -nostats -progress pipe:1 -i \"{source}\" \"{outputFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Position and total are whole seconds, taken from the probed duration.
            Notify?.Invoke(this, ConvertEvent.Started, 0, (int)task.MediaInfo.Duration, null);
            new Thread(ReadProgress) { IsBackground = true }.Start();
        }

        public void Cancel()
        {
            cancelled = true;
            if (!ffmpeg.HasExited)
                ffmpeg.Kill();
            ffmpeg.WaitForExit();
            File.Delete(outputFile);
            task.State = TaskItemState.Idle;
        }

        private void ReadProgress()
        {
            int total = (int)task.MediaInfo.Duration;
            string line;
            while ((line = ffmpeg.StandardOutput.ReadLine()) != null)
            {
                // 12 is the length of "out_time_us=", so "out_time_us=5000000" parses to 5000000
                // and is reported as 5 seconds. After a cancel, lines are still drained but
                // ignored.
                if (cancelled || !line.StartsWith("out_time_us=") || !long.TryParse(line.Substring(12), out long microseconds))
                    continue;

                // The state changes only once, so TaskItemChanged does not fire for every progress
                // line.
                if (task.State != TaskItemState.Converting)
                    task.State = TaskItemState.Converting;
                Notify?.Invoke(this, ConvertEvent.Progress, (int)(microseconds / 1000000), total, null);
            }
            ffmpeg.WaitForExit();
            // Cancel has already deleted the output and set the task to Idle, so nothing more is
            // done.
            if (cancelled)
                return;

            if (ffmpeg.ExitCode == 0)
            {
                // The task now points at the converted file, and UpdateMediaInfo reprobes it
                // before Completed is raised.
                task.FileName = outputFile;
                task.UpdateMediaInfo();
                Notify?.Invoke(this, ConvertEvent.Completed, total, total, null);
            }
            else
            {
                File.Delete(outputFile);
                task.State = TaskItemState.Error;
            }
        }
    }
}
