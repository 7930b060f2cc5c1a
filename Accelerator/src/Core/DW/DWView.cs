/*
 * Holds one data warehouse view: its name, statement text, a base-view flag and the business areas
 * it belongs to. BusinessAreas is implemented explicitly, so it is reachable only through an
 * IDWView reference; its list starts empty.
 */
#region using

using System.Collections.Generic;
using Accelerator.Core.Datawarehouse;

#endregion

namespace Accelerator.Core.DW
{
    public class DWView : IDWView
    {
        private string name;
        private string statement;
        private bool baseView;
        private List<string> areas = new List<string>();

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Statement
        {
            get { return statement; }
            set { statement = value; }
        }

        public bool BaseView
        {
            get { return baseView; }
            set { baseView = value; }
        }

        List<string> IDWView.BusinessAreas
        {
            get { return areas; }
            set { areas = value; }
        }
    }
}
