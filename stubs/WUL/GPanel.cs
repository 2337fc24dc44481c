// Stand-in for the WUL control library: the panel, and the wizard control that shows one page at a time.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GPanel : Panel
    {
        public ControlCollection GControls => Controls;

        public string BackgroundSkin { get; set; }

        public double Opacity { get; set; } = 1;

        public bool DockWithMargin { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control.Dock == DockStyle.None)
                e.Control.BringToFront();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (DockWithMargin && Dock == DockStyle.Fill)
            {
                x += Margin.Left;
                y += Margin.Top;
                width -= Margin.Horizontal;
                height -= Margin.Vertical;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    public class GWizardPage : GPanel
    {
    }

    public class GWizardControl : Panel, ISupportInitialize
    {
        private GWizardPage activePage;
        private bool initializing;

        public List<GWizardPage> Pages { get; } = new List<GWizardPage>();

        public GWizardPage ActivePage
        {
            get { return activePage; }
            set
            {
                activePage = value;
                if (!initializing)
                    ShowActivePage();
            }
        }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            ShowActivePage();
        }

        private void ShowActivePage()
        {
            foreach (GWizardPage page in Pages)
            {
                if (page.Parent != this)
                {
                    page.Dock = DockStyle.Fill;
                    Controls.Add(page);
                }
                page.Visible = page == activePage;
            }
        }
    }
}
