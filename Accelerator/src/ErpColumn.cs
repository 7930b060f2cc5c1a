/*
 * Abstract base for ERP columns that holds a name, a base name and a data type. Its virtual hooks
 * let subclasses change how the base name is derived and how the column is written in SQL.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using Microsoft.Win32;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Data.OleDb;
using Accelerator.Registry;

namespace Accelerator
{
    [Serializable]
    public abstract class ErpColumn
    {
        protected string name;
        protected string baseName;

        public  ERP_Database.InternalDBDatatype DataType { get; set; }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string BaseName
        {
            get
            {
                return HandleBaseName();
            }
            set
            {
                baseName = value;
            }
        }

        /// <summary>
        /// By default the stored baseName is ignored and Name is returned.
        /// </summary>
        protected virtual string HandleBaseName()
        {
            return name;
        }


        public virtual string DatabaseColumnExpression()
        {
            // Wraps the name in double quotes, so Amount gives "Amount".
            return "\"" + Name + "\"";
        }


    }

    
}
