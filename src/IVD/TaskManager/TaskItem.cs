/*
 * Defines the task model that conversion and the UI share. BaseItem carries the file name, a title
 * derived from it and the conversion target. TaskItem adds a state that raises TaskItemChanged on
 * every assignment. MediaTaskItem owns a MediaInfo bound to itself. A DownloadTask probes its file
 * as soon as it is constructed, which runs ffprobe synchronously on the constructing thread.
 */
using System;
using System.IO;

namespace TaskManager
{
    public enum TaskItemState
    {
        Idle,
        Waitting,
        Running,
        Converting,
        Running2,
        Verify,
        Completed,
        Error
    }

    public enum OutputFormat
    {
        AVI,
        MP4,
        MKV,
        MOV,
        WMV,
        FLV,
        WEBM
    }

    public class ConvertTarget
    {
        public OutputFormat Format { get; set; }
    }

    public static class TaskExtensions
    {
        public static string GetExtension(this OutputFormat format)
        {
            // OutputFormat.AVI maps to ".avi".
            return "." + format.ToString().ToLower();
        }

        public static bool IsValid(this string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }

    public abstract class BaseItem
    {
        public string FileName { get; set; }

        /// <summary>
        /// "C:\v\clip.mp4" gives the title "clip".
        /// </summary>
        public string Title => Path.GetFileNameWithoutExtension(FileName);

        public string SiteIcon { get; set; } = string.Empty;

        public string PageUrl { get; set; } = string.Empty;

        public bool IsThumbnail { get; set; }

        public ConvertTarget SrcTarget { get; } = new ConvertTarget();

        public abstract void UpdateMediaInfo();
    }

    public abstract class TaskItem : BaseItem
    {
        private TaskItemState state;

        public event EventHandler TaskItemChanged;

        public TaskItemState State
        {
            get { return state; }
            set
            {
                state = value;
                // The event fires even when the value is unchanged, and it runs on the setter's
                // thread, which can be MediaConverter's reader thread.
                TaskItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public abstract MediaInfo GetMediaInfo();
    }

    public class MediaTaskItem : TaskItem
    {
        public MediaTaskItem()
        {
            // Passing this lets MediaInfo read the current FileName whenever it needs it, rather
            // than a copy taken here.
            MediaInfo = new MediaInfo(this);
        }

        public MediaInfo MediaInfo { get; }

        public override MediaInfo GetMediaInfo() => MediaInfo;

        public override void UpdateMediaInfo() => MediaInfo.Read();
    }

    public class DownloadTask : MediaTaskItem
    {
        public DownloadTask(string fileName)
        {
            FileName = fileName;
            UpdateMediaInfo();
        }
    }
}
