/*
 * Pairs a name with an untyped value; neither is checked or converted when set.
 */
namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisVariable
    {
        private string name;
        private object value;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
