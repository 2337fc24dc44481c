/*
 * Drives DownloadedItem controls in a Host window as a user would: buttons through PerformClick,
 * protected events raised by reflection and direct TaskItem state changes, then checks label texts
 * and visibility by control name. Each test owns a Host with fresh ffmpeg clips. Host.Add sets AVI
 * as the output format, which is why the expected results below have .avi names and "MP4 --> AVI".
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TaskManager;

using VideoConverter.BaseUI;
using VideoConverter.Download;

using WUL.Ctrls;

using Xunit;

using static IVD.Tests.Host;

namespace IVD.Tests
{
    public class DownloadedItemTests
    {
        [Fact]
        public void ShowsTheVideoAndItsMediaInfo()
        {
            using (Host host = new Host())
            {
                string video = host.Video("Clip One.mp4");
                // Writes the clip's first frame to a .jpg with its base name, the path the item is
                // expected to use as its thumbnail.
                Run("ffmpeg", $"-v error -i \"{video}\" -frames:v 1 \"{Path.ChangeExtension(video, ".jpg")}\"");
                Run("ffmpeg", $"-v error -f lavfi -i color=red:size=16x16 -frames:v 1 \"{host.Folder}/site.png\"");
                // The site icon is set on the task only after Add, so UpdateAll runs again for the
                // item to read it.
                DownloadedItem item = host.Add(video);
                ((DownloadTask)((IUpdatable)item).BaseItem).SiteIcon = host.Folder + "/site.png";
                ((IUpdatable)item).UpdateAll();

                Assert.Equal("Clip One", Text(item, "lblTitle"));
                // 320x240 is expected to show as 240P, its height plus the same "P" as Global's
                // suffix, and the 3-second clip as 00:00:03.
                Assert.Equal(new[] { "MP4", "240P", "00:00:03" }, new[] { Text(item, "lblFormat"), Text(item, "lblResolution"), Text(item, "lblDuration") });
                // Kilobytes with at most one decimal: 12345 bytes is 12.05… KB, shown as "12.1
                // KB", while 10240 bytes shows as "10 KB".
                Assert.Equal($"{new FileInfo(video).Length / 1024d:0.#} KB", Text(item, "lblSize"));
                Assert.Equal(Path.ChangeExtension(video, ".jpg"), Find<PictureBox>(item, "imgThumb").ImageLocation);
                Assert.NotNull(Find<PictureBox>(item, "imgSite").Image);

                File.WriteAllText(host.Folder + "/notes.mp4", "not a video");
                DownloadedItem notVideo = host.Add(host.Folder + "/notes.mp4");
                // A text file named .mp4 still gets an item, with a zero duration, a hidden
                // resolution label and the default thumbnail and site icon skins.
                Assert.Equal("00:00:00", Text(notVideo, "lblDuration"));
                Assert.False(Shown(notVideo, "lblResolution"));
                Assert.Equal("ImgThumbnail(Video)", Find<GImage>(notVideo, "imgThumb").SkinName);
                Assert.Null(Find<GImage>(notVideo, "imgSite").Image);
                Assert.Equal("ImgDefaultSiteIcon", Find<GImage>(notVideo, "imgSite").SkinName);
            }
        }

        /// <summary>
        /// Each check follows a State assignment with no WaitFor, so the item must react to state
        /// changes synchronously.
        /// </summary>
        [Fact]
        public void FollowsTheTaskState()
        {
            using (Host host = new Host())
            {
                DownloadedItem item = host.Add(host.Video("a.mp4"));
                TaskItem task = (TaskItem)((IUpdatable)item).BaseItem;

                task.State = TaskItemState.Running;
                Assert.True(item.Working);
                Assert.Equal("Waiting to convert…", Text(item, "lblProcessDesc"));

                task.State = TaskItemState.Converting;
                Assert.True(item.Working);
                Assert.Equal("MP4 --> AVI", Text(item, "lblFormat2"));

                task.State = TaskItemState.Completed;
                Assert.False(item.Working);
                Assert.True(Shown(item, "lblTaskState"));
                Assert.Equal("Task Complete!", Text(item, "lblTaskState"));

                task.State = TaskItemState.Error;
                Assert.False(Shown(item, "lblTaskState"));
                Assert.Equal("MP4", Text(item, "lblFormat"));
            }
        }

        [Fact]
        public void ConvertsTheFileAndShowsTheResult()
        {
            using (Host host = new Host())
            {
                string video = host.Video("a.mp4");
                // a.avi is already taken, so the output is expected at a(1).avi and the existing
                // file must keep its text.
                File.WriteAllText(host.Folder + "/a.avi", "taken");
                DownloadedItem item = host.Add(video);
                // btnCancel doubles as the convert button: it reads Convert when idle and Cancel
                // while a conversion runs.
                Button convert = Find<Button>(item, "btnCancel");
                Assert.Equal("Convert", convert.Text);

                convert.PerformClick();
                Assert.Equal("Cancel", convert.Text);
                // The task-state label appearing marks the end of the conversion; WaitFor allows
                // its default 30 seconds.
                Assert.True(WaitFor(() => Shown(item, "lblTaskState")));

                Assert.Equal("Task Complete!", Text(item, "lblTaskState"));
                Assert.Equal("AVI", Text(item, "lblFormat"));
                Assert.Equal("00:00:03", Text(item, "lblDuration"));
                Assert.Equal("Convert", convert.Text);
                Assert.Equal(host.Folder + "/a(1).avi", ((IMediaInfoOwner)item).MediaInfo.FilePath);
                Assert.True(File.Exists(video));
                Assert.Equal("taken", File.ReadAllText(host.Folder + "/a.avi"));
            }
        }

        [Fact]
        public void CancelStopsTheConversion()
        {
            using (Host host = new Host())
            {
                // A 60-second 640x480 clip keeps the conversion running long enough to cancel it
                // part way.
                DownloadedItem item = host.Add(host.Video("long.mp4", 60, "testsrc2=size=640x480"));
                Button button = Find<Button>(item, "btnCancel");
                button.PerformClick();
                // Cancelling only once progress passes 0 means the conversion is under way when
                // the second click lands.
                Assert.True(WaitFor(() => Find<ProgressBar>(item, "progress").Value > 0));
                Assert.StartsWith("Remaining: ", Text(item, "lblProcessDesc"));

                // All checks follow the second click at once: the item must stop, restore the
                // button, leave no long.avi and return the task to Idle synchronously.
                button.PerformClick();
                Assert.False(item.Working);
                Assert.Equal("Convert", button.Text);
                Assert.False(File.Exists(host.Folder + "/long.avi"));
                Assert.Equal(TaskItemState.Idle, ((TaskItem)((IUpdatable)item).BaseItem).State);
            }
        }

        [Fact]
        public void AFileFfmpegCannotReadEndsInError()
        {
            using (Host host = new Host())
            {
                // A text file named bad.mp4 makes the conversion fail, and the item must end with
                // no output and be ready to convert again.
                File.WriteAllText(host.Folder + "/bad.mp4", "not a video");
                DownloadedItem item = host.Add(host.Folder + "/bad.mp4");
                TaskItem task = (TaskItem)((IUpdatable)item).BaseItem;

                Find<Button>(item, "btnCancel").PerformClick();

                Assert.True(WaitFor(() => task.State == TaskItemState.Error));
                // The wait ends on the task's state, so one DoEvents pass lets the form handle
                // pending messages before the UI is checked.
                Application.DoEvents();
                Assert.False(File.Exists(host.Folder + "/bad.avi"));
                Assert.False(item.Working);
                Assert.Equal("Convert", Text(item, "btnCancel"));
            }
        }

        [Fact]
        public void RenamesTheFileFromTheEditBox()
        {
            using (Host host = new Host())
            {
                string video = host.Video("a.mp4");
                File.WriteAllText(host.Folder + "/b c.mp4", "taken");
                DownloadedItem item = host.Add(video);
                TextBox editBox = Find<TextBox>(item, "editBox");
                // Opens the box with the edit button, types a name and sends the key through the
                // protected OnKeyDown, as a keyboard would.
                Action<string, Keys> rename = (name, key) =>
                {
                    Find<Button>(item, "btnEditTitle").PerformClick();
                    Assert.True(editBox.Visible);
                    editBox.Text = name;
                    Raise(editBox, "OnKeyDown", new KeyEventArgs(key));
                };

                // Escape is expected to close the box, and an empty name confirmed with Enter to
                // leave both the title and the file as they were.
                rename("x", Keys.Escape);
                Assert.False(editBox.Visible);
                rename("", Keys.Enter);
                Assert.Equal("a", Text(item, "lblTitle"));
                Assert.True(File.Exists(video));

                // "b/c" is expected to become "b c", and because b c.mp4 already exists, "b c(1)".
                rename("b/c", Keys.Enter);
                Assert.Equal("b c(1)", Text(item, "lblTitle"));
                Assert.True(File.Exists(host.Folder + "/b c(1).mp4"));
                Assert.False(File.Exists(video));

                // Clicking the item while the box is open commits the typed name; the file is
                // waited for, up to 5 seconds, rather than checked at once.
                Find<Button>(item, "btnEditTitle").PerformClick();
                editBox.Text = "d";
                Raise(item, "OnClick", EventArgs.Empty);
                Assert.True(WaitFor(() => File.Exists(host.Folder + "/d.mp4"), 5));
                Assert.Equal("d", Text(item, "lblTitle"));
                Assert.Equal(host.Folder + "/d.mp4", ((IMediaInfoOwner)item).MediaInfo.FilePath);
            }
        }

        [Fact]
        public void PlaysTheFileAndOpensItsFolder()
        {
            using (Host host = new Host())
            {
                // Routes opening to the recording script, so Opened shows what the item asked to
                // open.
                host.RecordOpening();
                string video = host.Video("a.mp4");
                DownloadedItem item = host.Add(video);

                // Hover comes first: the play panel and the remove button are shown only while the
                // mouse is over the item, as the last test checks.
                Raise(item, "OnMouseEnter", EventArgs.Empty);
                Find<Button>(item, "btnPlay").PerformClick();
                Assert.True(WaitFor(() => host.Opened == video, 5));

                Find<Button>(item, "btnOpenFolder").PerformClick();
                Assert.True(WaitFor(() => host.Opened == host.Folder, 5));
            }
        }

        [Fact]
        public void PlayingAMissingFileSaysSo()
        {
            using (Host host = new Host())
            {
                host.RecordOpening();
                string video = host.Video("a.mp4");
                DownloadedItem item = host.Add(video);
                // Deleting the file after Add leaves the item holding a path to a missing file.
                File.Delete(video);
                string message = null;
                Raise(item, "OnMouseEnter", EventArgs.Empty);

                // Catches the message box the click opens, reads its text from the non-public
                // msgbox_text field and closes the box so PerformClick returns.
                WithModal(() => Find<Button>(item, "btnPlay").PerformClick(), box =>
                {
                    message = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box);
                    box.Close();
                });

                Assert.Equal("Source file does not exist!", message);
                Assert.Null(host.Opened);
            }
        }

        [Fact]
        public void RemovesTheItemFromItsListAndPlaylist()
        {
            using (Host host = new Host())
            {
                GripItem playlist = new GripItem("Mix");
                DownloadedItem first = host.Add(host.Video("a.mp4"), playlist);
                DownloadedItem second = host.Add(host.Video("b.mp4"), playlist);

                Raise(first, "OnMouseEnter", EventArgs.Empty);
                // Removing the first of two playlist items should drop it from both the list and
                // the playlist, move the header and its count to the other item, and keep a.mp4 on
                // disk.
                Find<Button>(first, "btnRemove").PerformClick();

                Assert.DoesNotContain(first, host.List.GControls.Cast<Control>());
                Assert.Equal(new IUpdatable[] { second }, playlist.Items);
                Assert.True(Shown(second, "lblGroupName"));
                Assert.Equal("(1)", Text(second, "lblItemCount"));
                Assert.True(File.Exists(host.Folder + "/a.mp4"));
            }
        }

        [Fact]
        public void ShowsTheMediaInfoDialog()
        {
            using (Host host = new Host())
            {
                string video = host.Video("a.mp4");
                DownloadedItem item = host.Add(video);
                string[] texts = null;

                // The handler gathers every text in the modal dialog and closes it through its
                // CancelButton so OpenFileInfo returns.
                WithModal(item.OpenFileInfo, dialog =>
                {
                    texts = Texts(dialog).ToArray();
                    ((Form)dialog).CancelButton.PerformClick();
                });

                Assert.Contains(video, texts);
                Assert.Contains("320 x 240", texts);
                Assert.Contains("00:00:03", texts);
                Assert.Equal(0, Application.OpenForms.Cast<Form>().Count(f => f.Modal));
            }
        }

        [Fact]
        public void CollapsesAndExpandsThePlaylist()
        {
            using (Host host = new Host())
            {
                GripItem playlist = new GripItem("Mix");
                DownloadedItem[] items = { host.Add(host.Video("a.mp4"), playlist), host.Add(host.Video("b.mp4"), playlist), host.Add(host.Video("c.mp4"), playlist) };
                DownloadedItem alone = host.Add(host.Video("d.mp4"));

                // Only a group's first item shows the header, with the playlist name and count; an
                // ungrouped item shows no header and no playlist icon.
                Assert.Equal("Playlist: Mix", Text(items[0], "lblGroupName"));
                Assert.Equal("(3)", Text(items[0], "lblItemCount"));
                Assert.Equal(new[] { true, false, false, false }, items.Append(alone).Select(i => Shown(i, "lblGroupName")).ToArray());
                Assert.False(Shown(alone, "imgPlaylistIcon"));

                // The header's playlist button hides the group's other items, but not the header
                // item or the ungrouped one; a double-click on the header expands the group again.
                Find<Button>(items[0], "btnPlaylist").PerformClick();
                Assert.Equal(new[] { true, false, false, true }, items.Append(alone).Select(i => i.Visible).ToArray());

                Raise(items[0], "OnDoubleClick", EventArgs.Empty);
                Assert.All(items, i => Assert.True(i.Visible));
            }
        }

        [Fact]
        public void ShowsTheSubtitleBadge()
        {
            using (Host host = new Host())
            {
                DownloadedItem item = host.Add(host.Video("a.mp4"));

                // A path to a missing file keeps the badge hidden, while a real one-cue SRT file
                // shows it as CC.
                item.SetSubtitlePath(host.Folder + "/missing.srt");
                Assert.False(Shown(item, "lblSubtitle"));

                File.WriteAllText(host.Folder + "/a.srt", "1\n00:00:00,000 --> 00:00:01,000\nHi\n");
                item.SetSubtitlePath(host.Folder + "/a.srt");
                Assert.True(Shown(item, "lblSubtitle"));
                Assert.Equal("CC", Text(item, "lblSubtitle"));
            }
        }

        [Fact]
        public void HoverShowsTheButtonsAndSelectionEndsARename()
        {
            using (Host host = new Host())
            {
                DownloadedItem first = host.Add(host.Video("a.mp4"));
                DownloadedItem second = host.Add(host.Video("b.mp4"));

                // The enter is raised on the title label; GControl forwards a child's MouseEnter
                // to the item, so the buttons must appear.
                Raise(Find<Control>(first, "lblTitle"), "OnMouseEnter", EventArgs.Empty);
                Assert.True(Shown(first, "btnRemove") && Shown(first, "pnlPlayMedia"));
                Raise(first, "OnMouseLeave", EventArgs.Empty);
                Assert.False(Shown(first, "btnRemove") || Shown(first, "pnlPlayMedia"));

                first.EditTitle();
                // A left mouse down on the second item selects it through GCustomListItem and must
                // end the first item's rename without touching a.mp4.
                Raise(second, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Assert.False(first.Editing);
                Assert.True(second.Selected);
                Assert.True(File.Exists(host.Folder + "/a.mp4"));
            }
        }
    }
}
