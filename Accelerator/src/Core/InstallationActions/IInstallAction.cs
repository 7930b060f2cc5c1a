/*
 * Install action statuses, plus a contract whose Execute returns a status and passes a message
 * out.
 */
using System;

namespace Accelerator.Core.InstallationActions
{
    public enum ActionStatus
    {
        Waiting, Running, Warning, Error, Success
    }



    public delegate void ActionDelegate(Action Action);
    public delegate void ActionsDelegate();

    public interface IInstallAction
    {
        ActionStatus Execute(out string message);
    }

}
