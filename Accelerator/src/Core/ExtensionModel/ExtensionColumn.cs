
/*
 * ExtensionColumn is a serializable holder that pairs a column name with an ErpColumn; both are
 * plain get/set properties, and the parameterless constructor leaves both null.
 */
namespace Accelerator.Core.ExtensionModel
{
    [System.Serializable]
    public class ExtensionColumn
    {
        private string name;
        public string Name { get => name; set => name = value; }

        public ExtensionColumn()
        {
            
        }

        public ErpColumn ErpColumn { get => erpColumn; set => erpColumn = value; }

        private ErpColumn erpColumn;

        public ExtensionColumn(string name)
        {
            this.Name = name;
        }


    }


}
