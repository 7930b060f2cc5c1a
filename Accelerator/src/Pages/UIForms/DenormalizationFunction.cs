namespace Accelerator.Pages.UIForms
{
    /// <summary>
    /// A denormalization function as an item of a combo box, shown by its translated text.
    /// </summary>
    public class DenormalizationFunction
    {
        private ErpDenormalizationFunction function;
        private string text;

        public DenormalizationFunction(ErpDenormalizationFunction function, string text)
        {
            this.function = function;
            this.text = text;
        }

        public ErpDenormalizationFunction Function
        {
            get { return function; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
