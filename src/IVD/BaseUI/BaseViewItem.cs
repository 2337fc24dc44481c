/*
 * Declares the contracts that list rows and their groups rely on, and a base row that watches a
 * task for changes. Setting Task stores the item and, when it is a TaskItem, subscribes to its
 * change event. Subclasses handle that event and can use SafeInvoke or SafeBeginInvoke to run code
 * on the control's thread, because task state can change on worker threads.
 */
using System;
using TaskManager;
using WUL.Ctrls;

namespace VideoConverter.BaseUI
{
    public enum OperationType
    {
        Delete,
        Play,
        Edit,
        Build,
        Finish,
        Cancel
    }

    public interface IUpdatable
    {
        GripItem Group { get; }

        bool Coverd { get; set; }

        BaseItem BaseItem { get; }

        void UpdateAll();
    }

    public interface IMediaInfoOwner
    {
        MediaInfo MediaInfo { get; }
    }

    public abstract class BaseViewItem : GCustomListItem
    {
        protected BaseItem task;
        protected TaskItem taskItem;

        public BaseItem Task
        {
            get { return task; }
            set
            {
                task = value;
                // Items that are not TaskItems leave taskItem null, so they never raise change
                // notifications here.
                taskItem = value as TaskItem;
                if (taskItem != null)
                    taskItem.TaskItemChanged += TaskItem_TaskItemChanged;
            }
        }

        public abstract void Delete();

        public abstract void SetSubtitlePath(string value);

        protected abstract void TaskItem_TaskItemChanged(object sender, EventArgs e);

        protected void SafeInvoke(Delegate method)
        {
            Run(method, false);
        }

        protected void SafeBeginInvoke(Delegate method)
        {
            Run(method, true);
        }

        private void Run(Delegate method, bool async)
        {
            // Work aimed at a control that is disposed or being disposed is dropped without
            // notice.
            if (IsDisposed || Disposing)
                return;

            // On the UI thread the delegate runs directly and synchronously, even for the async
            // variant. Because no arguments are ever passed, the delegate must take no parameters.
            if (!InvokeRequired)
                method.DynamicInvoke();
            else if (async)
                BeginInvoke(method);
            else
                Invoke(method);
        }
    }
}
