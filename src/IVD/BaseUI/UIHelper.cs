/*
 * Small UI helpers: time and DPI formatting, a message box titled with the product name, and a
 * flag that turns true once the application starts exiting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRARIRA.BaseUI
{
    public static class UIHelper
    {
        public static string FormatTime(long seconds, bool withDays)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // Given 90061 seconds, withDays gives "1.01:01:01"; otherwise the hours keep counting
            // and the result is "25:01:01".
            return withDays && time.Days > 0 ? time.ToString(@"d\.hh\:mm\:ss") : $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
        }

        public static int InitSize(int size)
        {
            // Scales a size given at 96 DPI to the screen's DPI: 12 becomes 18 at 144 DPI.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                return (int)Math.Round(size * graphics.DpiX / 96);
        }
    }

    public static class MsgBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text, Application.ProductName);
        }
    }

    public static class AppStatus
    {
        private static bool closing;

        static AppStatus()
        {
            // The static constructor runs on the first call to IsClosing, and only then is the
            // exit handler attached.
            Application.ApplicationExit += (sender, e) => closing = true;
        }

        public static bool IsClosing()
        {
            return closing;
        }
    }
}
