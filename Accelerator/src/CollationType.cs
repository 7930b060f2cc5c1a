/*
 * The two collation families a database can use: Windows or SQL.
 */
#region Using Directives

using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

#endregion

namespace Accelerator
{
public enum CollationType
{
    Windows,
    SQL
}


}
