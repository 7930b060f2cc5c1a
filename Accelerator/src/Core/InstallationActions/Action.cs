/*
 * Holds one named installation step with a status and message. The stored delegate is called back
 * with the action after each status change: Reset sets Waiting with an empty message, and Execute
 * sets Success.
 */
using System;

namespace Accelerator.Core.InstallationActions
{
    public class Action
    {
        public string Title;
        protected ActionDelegate actionDelegate;
        public ActionStatus Status;
        public string Message = "";

        public Action(string Title, ActionDelegate Callback)
        {
            this.Title = Title;
            actionDelegate = Callback;
        }

        public void WireUpDelegate(string title, ActionDelegate Callback)
        {
        }

        public void Reset()
        {
            Status = ActionStatus.Waiting;
            Message = "";
            actionDelegate.Invoke(this);
        }
		
		public virtual void Execute()
        {
            Status = ActionStatus.Success;
            actionDelegate.Invoke(this);
        }
    }
}
