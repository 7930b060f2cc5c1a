/*
 * Turns a query into the JSON text stored in the data reader's "Query" property, from which the
 * reader rebuilds it when the package runs.
 */
using System.Web.Script.Serialization;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Mapping
{
    public class QueryMapper
    {
        public string Serialize(D365Query query)
        {
            return new JavaScriptSerializer().Serialize(query);
        }
    }
}
