// Stand-in for the WUL control library: the layout calls its controls offer.
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public static class Layout
    {
        public static void AlignWith(this Control control, Control other)
        {
            control.Top = other.Top + (other.Height - control.Height) / 2;
        }

        public static void AlignWith(this Control control, HorizontalAlignment side, int padding)
        {
            int right = control.Right;
            control.Width = TextRenderer.MeasureText(control.Text, control.Font).Width + padding;
            if (side == HorizontalAlignment.Right)
                control.Left = right - control.Width;
        }

        public static void AlignLeft(this Control control, Control other, int gap, bool scale = false)
        {
            if (scale)
            {
                using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
                    gap = (int)(gap * graphics.DpiX / 96);
            }
            control.Left = other.Right + gap;
        }

        public static void AlignWidth(this Control control, Control other, int gap)
        {
            control.Left = other.Left - gap - control.Width;
        }
    }
}
