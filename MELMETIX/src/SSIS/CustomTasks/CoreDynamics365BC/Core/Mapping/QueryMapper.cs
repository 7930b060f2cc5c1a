/*
 * Turns a query into the JSON text stored in the data reader's "Query" property, from which the
 * reader rebuilds it when the package runs.
 */
using System.Web.Script.Serialization;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Mapping
{
    public class QueryMapper
    {
        public string Serialize(D365BCQuery query)
        {
            return new JavaScriptSerializer().Serialize(query);
        }
    }
}
