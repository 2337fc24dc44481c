// Stand-in for the WUL control library: the skinned control base, and the list that stacks its items.
using System;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public interface IGControlContainer
    {
        bool Focused { get; }

        bool Focus();
    }

    public class GControl : UserControl
    {
        public string BackgroundSkin { get; set; }

        public ControlCollection GControls => Controls;

        public new IGControlContainer Parent => base.Parent as IGControlContainer;

        public new virtual void Update()
        {
            base.Update();
        }

        protected virtual void SetForeColor(IGControlContainer container)
        {
        }

        protected virtual void OnLanguageChanged(EventArgs args)
        {
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnLanguageChanged(EventArgs.Empty);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
                SetForeColor(Parent);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control.Dock == DockStyle.None)
                e.Control.BringToFront();
            ForwardMouse(e.Control);
        }

        // The mouse over a child is over this control too.
        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSELEAVE = 0x02A3;
            if (m.Msg == WM_MOUSELEAVE && MouseIsOver())
                return;
            base.WndProc(ref m);
        }

        private bool MouseIsOver() => ClientRectangle.Contains(PointToClient(MousePosition));

        private void ForwardMouse(Control control)
        {
            control.MouseEnter += (sender, e) => OnMouseEnter(e);
            control.MouseLeave += (sender, e) =>
            {
                if (!MouseIsOver())
                    OnMouseLeave(e);
            };
            control.ControlAdded += (sender, e) => ForwardMouse(e.Control);
            foreach (Control child in control.Controls)
                ForwardMouse(child);
        }
    }

    public class GCustomListSelectItemEventArgs : EventArgs
    {
    }

    public class GCustomList : FlowLayoutPanel, IGControlContainer
    {
        public GCustomList()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }

        public ControlCollection GControls => Controls;

        public bool FrameSelection { get; set; } = true;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            foreach (Control item in Controls)
                item.Width = ClientSize.Width - item.Margin.Horizontal;
            base.OnLayout(levent);
        }
    }

    public class GCustomListItem : GControl
    {
        private bool selected;

        public GCustomList Owner => base.Parent as GCustomList;

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;
                selected = value;
                OnSelectedChanged(new GCustomListSelectItemEventArgs());
            }
        }

        protected virtual void OnSelectedChanged(GCustomListSelectItemEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Owner != null)
                foreach (Control item in Owner.GControls)
                    if (item is GCustomListItem other)
                        other.Selected = other == this;
            base.OnMouseDown(e);
        }
    }
}
