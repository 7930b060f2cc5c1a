using System;
using Microsoft.AnalysisServices;

namespace Accelerator.Data
{
    /// <summary>
    /// Helper class for finding all the info contained in Microsoft.AnalysisServices
    /// </summary>
    public static class ASHelper
    {
        /// <summary>
        /// Connect to AS database and test connection
        /// </summary>
        /// <param name="instance">instance value</param>
        /// <returns>TRUE is connected, otherwise FALSE</returns>
        public static bool TestAnalysisServicesConnection(string instance)
        {
            bool returnResult = false;
            try
            {
                Server analysisServer = new Server();
                try
                {
                    analysisServer.Connect("Data Source=" + instance);
                    returnResult = true;
                }
                catch
                {
                    returnResult = false;
                }
                finally
                {
                    if (analysisServer != null && analysisServer.Connected)
                        analysisServer.Disconnect();
                }
            }
            catch (Exception)
            {
                returnResult = false;
            }

            return returnResult; 
        }
    }
}
