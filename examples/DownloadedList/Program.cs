/*
 * Shows one list row for each media file named on the command line, in a form, and gives every row
 * the same context menu with media-info and subtitle actions. Arguments are read left to right:
 * "--playlist name" starts a group, and each later path is wrapped in a DownloadTask that targets
 * AVI, then added as a DownloadedItem under the most recent group.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TaskManager;

using VideoConverter.BaseUI;
using VideoConverter.Download;

using WUL.Ctrls;
using WUL.Localization;

namespace DownloadedList
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            GCustomList list = new GCustomList { Dock = DockStyle.Fill };
            Form form = new Form { Text = "DownloadedList", ClientSize = new Size(920, 480) };
            form.Controls.Add(list);

            ContextMenuStrip menu = new ContextMenuStrip();
            // All rows share this one menu, so SourceControl is the row that opened it, and the
            // handler acts on that row.
            menu.Items.Add(ML.GetText("MNU_MediaInfo", "Media info…"), null, (sender, e) => ((DownloadedItem)menu.SourceControl).OpenFileInfo());
            menu.Items.Add(ML.GetText("MNU_Subtitles", "Subtitles…"), null, (sender, e) =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    // The chosen path goes to the row only when the dialog ends with OK;
                    // cancelling leaves the row as it was.
                    if (dialog.ShowDialog(form) == DialogResult.OK)
                        ((DownloadedItem)menu.SourceControl).SetSubtitlePath(dialog.FileName);
                }
            });

            GripItem playlist = null;
            for (int i = 0; i < args.Length; i++)
            {
                // For args "a.mp4 --playlist P b.mp4 c.mp4", a gets no group and both b and c join
                // P. A trailing "--playlist" with no name after it is treated as a file path.
                if (args[i] == "--playlist" && i + 1 < args.Length)
                {
                    playlist = new GripItem(args[++i]);
                    continue;
                }

                // Relative paths resolve against the current directory, and the DownloadTask
                // constructor probes the file at once.
                DownloadTask task = new DownloadTask(Path.GetFullPath(args[i]));
                task.SrcTarget.Format = OutputFormat.AVI;

                DownloadedItem item = new DownloadedItem { Task = task, ContextMenuStrip = menu };
                list.GControls.Add(item);
                item.Group = playlist;
                ((IUpdatable)item).UpdateAll();
                item.Update();
            }

            Application.Run(form);
        }
    }
}
