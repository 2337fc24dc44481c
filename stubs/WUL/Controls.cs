// Stand-in for the WUL control library: the plain controls, skin names kept as properties.
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GLabel : Label
    {
        public bool WordWrap { get; set; }
    }

    public class GButton : Button
    {
        private ToolTip toolTip;

        public string BackgroundSkin { get; set; }

        public string GlyphSkin { get; set; }

        public bool UseSysBackground { get; set; } = true;

        public string ToolTip
        {
            get { return toolTip?.GetToolTip(this); }
            set
            {
                if (toolTip == null)
                    toolTip = new ToolTip();
                toolTip.SetToolTip(this, value);
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (UseSysBackground)
            {
                base.OnPaint(pevent);
                return;
            }
            pevent.Graphics.Clear(Color.DimGray);
            TextRenderer.DrawText(pevent.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    public class GEdit : TextBox
    {
        public GEdit()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }

    public class GImage : PictureBox
    {
        public GImage()
        {
            // Mono leaves the image of a double-buffered PictureBox unpainted.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.DoubleBuffer, false);
        }

        public string SkinName { get; set; }

        public double Opacity { get; set; } = 1;

        public bool DockWithMargin { get; set; }
    }

    public class GProgressBar : ProgressBar
    {
        public bool ShowPercent { get; set; }
    }
}
