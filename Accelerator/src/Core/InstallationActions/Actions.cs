/*
 * Runs a list of Action items as one batch with an overall status. Execute first resets every item
 * and reports Running through the delegate. It then runs the items in order, lowering the batch
 * status to Warning or Error from item results. It calls the delegate once more when it finishes.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.InstallationActions
{
    public class Actions
    {
        public ActionStatus Status;
        protected ActionsDelegate actionsDelegate;
        public List<Action> Items = new List<Action>();

        public Actions(ActionsDelegate ActionsDelegate)
        {
            actionsDelegate = ActionsDelegate;
        }
        public virtual void Execute()
        {
            Reset();
            Status = ActionStatus.Running;
            actionsDelegate.Invoke();
            Status = ActionStatus.Success;
            foreach (Action action in Items)
            {
                action.Execute();
                // Status only gets worse: a Warning never overwrites Error, and an Error ends the
                // loop. With items Success, Warning, Error, Success, the fourth item never runs
                // and the batch ends as Error.
                switch (action.Status)
                {
                    case ActionStatus.Warning:
                        if (Status == ActionStatus.Success)
                            Status = ActionStatus.Warning;
                        break;
                    case ActionStatus.Error:
                        Status = ActionStatus.Error;
                        break;
                }
                if (action.Status == ActionStatus.Error)
                    break;
            }
            actionsDelegate.Invoke();
        }

        public void Reset()
        {
            foreach (Action action in Items)
            {
                action.Reset();
            }
            Status = ActionStatus.Waiting;
            actionsDelegate.Invoke();
        }
    }
}
