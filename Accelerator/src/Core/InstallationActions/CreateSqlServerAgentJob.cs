/*
 * Creates, or recreates, the SQL Server Agent job that runs the saved SSIS package once a day.
 * InstCreateSqlServerAgentJob builds one T-SQL batch that deletes any job of the same name, adds
 * the job on the local server with one step and a daily schedule, and runs the batch in msdb.
 * Failures are logged and returned as an Error status with the exception message.
 */
using System;
using System.Text;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.Registry;
using Microsoft.SqlServer.Management.Smo;
using Accelerator.Utilities;
using Accelerator.Core.SSIS.Wrapper;

namespace Accelerator.Core.InstallationActions
{
    public class CreateSqlServerAgentJob : IInstallAction
    {
        #region Public Methods
        public ActionStatus Execute(out string message)
        {
            return InstCreateSqlServerAgentJob(out message);
        }
        #endregion

        #region Private Methods
        private ActionStatus InstCreateSqlServerAgentJob(out string Message)
        {
            Message = "";
            ActionStatus status = ActionStatus.Success;
            try
            {
                string AsServerName = System.Environment.MachineName;

                Server smoServer = GlobalsRegistry.GetSmoServer();

                StringBuilder cmdText = new StringBuilder();
                // Only the sp_delete_job call is under the IF, so an existing job with this name
                // is replaced rather than duplicated. Every interpolated value passes through
                // SqlEscape.
                cmdText.Append(String.Format("IF EXISTS (select name from sysjobs where name = N'{0}')\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                cmdText.Append("EXEC sp_delete_job\n");
                cmdText.Append(string.Format("@job_name = N'{0}'\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                // @JobID receives the new job's id from sp_add_job and ties the server, step and
                // schedule calls to that job.
                cmdText.Append("declare @JobID uniqueidentifier\n");
                cmdText.Append("declare @ScheduleID int\n");
                cmdText.Append("EXEC dbo.sp_add_job\n");
                cmdText.Append("@job_id = @JobID OUTPUT\n");
                cmdText.Append(string.Format(",@job_name = N'{0}'\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                cmdText.Append(",@enabled = 1\n");
                cmdText.Append(string.Format(",@description = N'{0}'\n", SqlEscape("Build " + GlobalsRegistry.Build.ToString())));
                cmdText.Append("EXEC sp_add_jobserver\n");
                cmdText.Append("@job_id = @JobID\n");
                cmdText.Append(",@server_name = '(LOCAL)'\n");
                // When a 32-bit executable is both selected and set, the step runs it as an
                // operating-system command; otherwise the step uses the SSIS subsystem with the
                // same arguments.
                if ((GlobalsRegistry.Instance.Executable32Selected) && (GlobalsRegistry.Instance.Executable32 != null))
                {
                    cmdText.Append("EXEC sp_add_jobstep\n");
                    cmdText.Append("@job_id = @JobID\n");
                    cmdText.Append(string.Format(",@step_name = N'{0}'\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                    cmdText.Append(",@subsystem = N'CmdExec'\n");
                    // Placeholder {1}, the quoted executable path, is written before {0}, the
                    // arguments. The command therefore reads "path" /DTS "\File System\<package>"
                    // /SERVER "<machine>" and so on.
                    cmdText.Append(string.Format(",@command = N'\"{1}\"{0}'\n", SqlEscape(" /DTS \"\\File System\\" + GlobalsRegistry.Data.SsisTargetPackageName + "\" /SERVER \"" + AsServerName + "\" /MAXCONCURRENT \" -1 \" /CHECKPOINTING OFF"), SqlEscape(GlobalsRegistry.Instance.Executable32)));
                    // Action 1 quits the job reporting success, and action 2 quits reporting
                    // failure.
                    cmdText.Append(",@on_success_action = 1\n");
                    cmdText.Append(",@on_fail_action = 2\n");
                }
                else
                {
                    cmdText.Append("EXEC sp_add_jobstep\n");
                    cmdText.Append("@job_id = @JobID\n");
                    cmdText.Append(string.Format(",@step_name = N'{0}'\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                    cmdText.Append(",@subsystem = N'SSIS'\n");
                    cmdText.Append(string.Format(",@command = N'{0}'\n", SqlEscape("/DTS \"\\File System\\" + GlobalsRegistry.Data.SsisTargetPackageName + "\" /SERVER \"" + AsServerName + "\" /MAXCONCURRENT \" -1 \" /CHECKPOINTING OFF")));
                    cmdText.Append(",@on_success_action = 1\n");
                    cmdText.Append(",@on_fail_action = 2\n");
                }
                cmdText.Append("EXEC sp_add_jobschedule\n");
                cmdText.Append("@schedule_id = @ScheduleID OUTPUT\n");
                cmdText.Append(",@job_id = @JobID\n");
                cmdText.Append(string.Format(",@name = N'{0}'\n", SqlEscape(GlobalsRegistry.Instance.SssaJobName)));
                cmdText.Append(",@enabled = 1\n");
                // Frequency type 4 with interval 1 runs the job every day.
                cmdText.Append(",@freq_type = 4\n");
                cmdText.Append(",@freq_interval = 1\n");
                // The start time is built as HHMMSS with two digits per part, e.g. 2 hours, 5
                // minutes and 0 seconds give 020500.
                cmdText.Append(string.Format(",@active_start_time = N'{0}'\n", string.Format("{0:D2}{1:D2}{2:D2}", GlobalsRegistry.Data.Schedule.Hours, GlobalsRegistry.Data.Schedule.Minutes, GlobalsRegistry.Data.Schedule.Seconds)));

                // The whole batch runs in msdb, where sysjobs and the Agent job procedures live.
                smoServer.Databases["msdb"].ExecuteNonQuery(cmdText.ToString());
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                status = ActionStatus.Error;
            }
            return status;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside an N'...' literal, e.g. it's
        /// becomes it''s. Null stays null, and String.Format then writes it as empty text.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
