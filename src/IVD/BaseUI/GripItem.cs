/*
 * Groups updatable rows into a collapsible group and binds a group's labels from a control
 * collection. Every change to the children or to Collapsed goes through UpdateItems, which resets
 * the covered flag on every child and makes each one redraw. PlaylistView looks up two labels by
 * name and creates the count label when it is missing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using WUL.Ctrls;

namespace VideoConverter.BaseUI
{
    public class GripItem
    {
        private readonly List<IUpdatable> items = new List<IUpdatable>();
        private bool collapsed;

        public GripItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IReadOnlyList<IUpdatable> Items => items;

        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                collapsed = value;
                UpdateItems();
            }
        }

        public void AddChild(IUpdatable item)
        {
            // List allows duplicates, so adding an item twice lists it twice; Remove drops only
            // the first copy.
            items.Add(item);
            UpdateItems();
        }

        public void RemoveChild(IUpdatable item)
        {
            items.Remove(item);
            // After removal UpdateItems no longer reaches this item, so it is uncovered here to
            // keep it visible.
            item.Coverd = false;
            UpdateItems();
        }

        private void UpdateItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // With three children and Collapsed true, child 0 stays visible and children 1 and
                // 2 are covered. With Collapsed false, all three are uncovered.
                items[i].Coverd = collapsed && i > 0;
                items[i].UpdateAll();
            }
        }
    }

    public class PlaylistView
    {
        public GLabel lblGroupName;
        public GLabel lblItemCount;

        public static PlaylistView FromControls(Control.ControlCollection controls)
        {
            PlaylistView view = new PlaylistView
            {
                lblGroupName = (GLabel)controls["lblGroupName"],
                lblItemCount = (GLabel)controls["lblItemCount"]
            };
            // The string indexer returns null for an unknown name. When lblItemCount is absent,
            // lblGroupName must exist, because the new label copies its location and colour.
            if (view.lblItemCount == null)
            {
                view.lblItemCount = new GLabel
                {
                    Name = "lblItemCount",
                    AutoSize = true,
                    Location = view.lblGroupName.Location,
                    ForeColor = view.lblGroupName.ForeColor
                };
                controls.Add(view.lblItemCount);
            }
            return view;
        }
    }
}
