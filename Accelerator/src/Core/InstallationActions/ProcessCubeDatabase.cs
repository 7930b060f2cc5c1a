/*
 * Fully processes the configured analysis services database over the cube connection and
 * disconnects in every case. Any exception is logged and returned as Error with its message,
 * including the one thrown when no database has the configured name and amoDatabase is null.
 */
using System;


using Microsoft.AnalysisServices;

using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions
{
    public class ProcessCubeDatabase:IInstallAction
    {
        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            return InstProcessCubeDatabase(out message);
        }

        #endregion

        private ActionStatus InstProcessCubeDatabase(out string Message)
        {
            Message = "";
            ActionStatus result = ActionStatus.Success;
            try
            {
                Server amoSystemServer = new Server();
                amoSystemServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);
                try
                {


                    Database amoDatabase = amoSystemServer.Databases[GlobalsRegistry.Data.SsasDatabaseName];

                    // This error configuration is used only when the version name starts with
                    // "lsbi", compared case-insensitively in the invariant culture. Key errors
                    // turn the key into the unknown member, and missing, duplicate and null keys
                    // are reported while processing continues. Once the very large key error limit
                    // is passed, logging stops but processing does not. Other versions are
                    // processed with the default error handling.
                    ErrorConfiguration errorConfiguration = new ErrorConfiguration();
                    errorConfiguration.KeyErrorLimit = 999999999999L;
                    errorConfiguration.KeyErrorLimitAction = KeyErrorLimitAction.StopLogging;
                    errorConfiguration.KeyErrorAction = KeyErrorAction.ConvertToUnknown;
                    errorConfiguration.KeyNotFound = ErrorOption.ReportAndContinue;
                    errorConfiguration.KeyDuplicate = ErrorOption.ReportAndContinue;
                    errorConfiguration.NullKeyConvertedToUnknown = ErrorOption.ReportAndContinue;
                    errorConfiguration.NullKeyNotAllowed = ErrorOption.ReportAndContinue;

                    if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        amoDatabase.Process(Microsoft.AnalysisServices.ProcessType.ProcessFull, errorConfiguration);
                    }
                    else
                    {
                        amoDatabase.Process(Microsoft.AnalysisServices.ProcessType.ProcessFull);
                    }
                }
                finally
                {
                    amoSystemServer.Disconnect();
                }

            }
            catch (Exception e)
            {
                GlobalsRegistry.XmlLog.LogException("Error", e);
                Message = e.Message;
                result = ActionStatus.Error;

            }

            return result;
        }
    }
}
