/*
 * Gives each test a shown form holding a GCustomList and its own temporary folder, plus shared
 * helpers: ffmpeg clips, DownloadedItems set to convert to AVI, lookup of child controls by name,
 * protected events raised by reflection, message-pumping waits and capture of modal windows. The
 * assembly attribute runs tests one at a time, since helpers such as RecordOpening change
 * process-wide state like PATH. Dispose closes the form and deletes the folder with everything in
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using TaskManager;

using VideoConverter.BaseUI;
using VideoConverter.Download;

using WUL.Ctrls;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IVD.Tests
{
    // A window holding the list, joined to its items as the downloader's main window joins them.
    public sealed class Host : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ivd-" + Guid.NewGuid().ToString("N"));
        public readonly GCustomList List = new GCustomList { Dock = DockStyle.Fill };
        private readonly Form form = new Form { ClientSize = new Size(920, 480) };

        public Host()
        {
            Directory.CreateDirectory(Folder);
            form.Controls.Add(List);
            form.Show();
        }

        /// <summary>
        /// Reads what the fake xdg-open last wrote, trimmed of echo's newline; null until anything
        /// has been opened.
        /// </summary>
        public string Opened => File.Exists(Path.Combine(Folder, "opened")) ? File.ReadAllText(Path.Combine(Folder, "opened")).Trim() : null;

        /// <summary>
        /// With the defaults, ffmpeg gets "testsrc=size=320x240:duration=3", a 3-second clip
        /// encoded as H.264 in yuv420p.
        /// </summary>
        public string Video(string name, int seconds = 3, string source = "testsrc=size=320x240")
        {
            string path = Path.Combine(Folder, name);
            Run("ffmpeg", $"-v error -f lavfi -i {source}:duration={seconds} -pix_fmt yuv420p -c:v libx264 -preset ultrafast \"{path}\"");
            return path;
        }

        /// <summary>
        /// Adds the item to the list before setting its group, then updates it and pumps messages
        /// once so its labels are filled when it is returned.
        /// </summary>
        public DownloadedItem Add(string file, GripItem playlist = null)
        {
            DownloadTask task = new DownloadTask(file);
            task.SrcTarget.Format = OutputFormat.AVI;
            DownloadedItem item = new DownloadedItem { Task = task };
            List.GControls.Add(item);
            item.Group = playlist;
            ((IUpdatable)item).UpdateAll();
            item.Update();
            Application.DoEvents();
            return item;
        }

        // Puts an xdg-open first on PATH that writes down what it was asked to open.
        public void RecordOpening()
        {
            string script = Path.Combine(Folder, "xdg-open");
            // The > overwrites the record, so only the latest opening is kept.
            File.WriteAllText(script, $"#!/bin/sh\necho \"$1\" > \"{Folder}/opened\"\n");
            Run("chmod", $"+x \"{script}\"");
            // Prepended with the Unix separator so that this script is found before any system
            // xdg-open.
            Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        // Runs action, handing handle the modal window it opens.
        public static void WithModal(Action action, Action<Form> handle)
        {
            // A Windows Forms timer ticks through the message loop that the modal window runs, so
            // it fires while action is blocked; it stops before calling handle, so handle runs
            // only once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (modal != null)
                {
                    timer.Stop();
                    handle(modal);
                }
            };
            timer.Start();
            action();
            timer.Dispose();
        }

        /// <summary>
        /// Searches all descendants and takes the first match; no match throws, as does a control
        /// of another type.
        /// </summary>
        public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true)[0];

        /// <summary>
        /// Yields each descendant's texts before its own text; the root's own text is left out.
        /// </summary>
        public static IEnumerable<string> Texts(Control root) => root.Controls.Cast<Control>().SelectMany(c => Texts(c).Append(c.Text));

        public static string Text(Control root, string name) => Find<Control>(root, name).Text;

        public static bool Shown(Control root, string name) => Find<Control>(root, name).Visible;

        public static void Raise(Control control, string onEvent, EventArgs args)
        {
            // Finds the protected On... method on Control by name and argument type, and invoking
            // it dispatches to any override in the item.
            typeof(Control).GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Polls every 20 ms while pumping messages, then evaluates the condition once more at the
        /// end; 5 seconds allows roughly 250 rounds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        public static void Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
