/*
 * Builds a fixed-size dialog that lists a download task's properties as label pairs. It reads the
 * title and page URL from the task, and the file, format, resolution, duration, size and subtitle
 * path from its MediaInfo. The rows are stacked in one panel at DPI-scaled positions, with a Close
 * button under them. The form then sizes itself to its contents.
 */
using System.Drawing;
using System.Windows.Forms;

using BRARIRA.BaseUI;

using TaskManager;

using WUL.Ctrls;
using WUL.Localization;

namespace VideoConvert.Dialogs
{
    public class MediaInfoForm : Form
    {
        public MediaInfoForm(DownloadTask task)
        {
            MediaInfo info = task.MediaInfo;
            // Column 0 holds the localized caption and column 1 holds the value. The byte count
            // goes through a localized format string, so translations control its digit grouping.
            string[,] rows =
            {
                { ML.GetText("INF_Title", "Title"), task.Title },
                { ML.GetText("INF_FilePath", "File"), info.FilePath },
                { ML.GetText("INF_Format", "Format"), info.OutputExtension },
                { ML.GetText("INF_Resolution", "Resolution"), $"{info.Width} x {info.Height}" },
                { ML.GetText("INF_Duration", "Duration"), UIHelper.FormatTime(info.Duration, false) },
                { ML.GetText("INF_Size", "Size"), string.Format(ML.GetText("INF_Bytes", "{0:N0} bytes"), info.Size) },
                { ML.GetText("INF_PageUrl", "Page"), task.PageUrl },
                { ML.GetText("INF_Subtitles", "Subtitles"), info.SubtitlesPath }
            };

            GPanel pnlInfo = new GPanel { Dock = DockStyle.Fill, AutoSize = true, Padding = new Padding(UIHelper.InitSize(12)) };
            // At 96 DPI the eight rows start at y=12 and step by 24, so top ends at 204 and the
            // button sits at 212.
            int top = UIHelper.InitSize(12);
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                pnlInfo.GControls.Add(new GLabel { Text = rows[i, 0], AutoSize = true, Location = new Point(UIHelper.InitSize(12), top) });
                // Values share one fixed column at x=100 (scaled), whatever the caption width.
                pnlInfo.GControls.Add(new GLabel { Text = rows[i, 1], AutoSize = true, Location = new Point(UIHelper.InitSize(100), top) });
                top += UIHelper.InitSize(24);
            }

            GButton btnClose = new GButton { Text = ML.GetText("BTN_Close", "Close"), DialogResult = DialogResult.Cancel, Location = new Point(UIHelper.InitSize(12), top + UIHelper.InitSize(8)) };
            pnlInfo.GControls.Add(btnClose);
            Controls.Add(pnlInfo);

            Text = ML.GetText("DLG_MediaInfo", "Media Info");
            // Esc and Enter both close the dialog, which returns DialogResult.Cancel.
            CancelButton = AcceptButton = btnClose;
            AutoSize = true;
            // With GrowAndShrink the form fits the auto-sized panel and cannot be resized by the
            // user.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
