/*
 * Holds a mutable pair of strings, set together in the constructor and readable or replaceable one
 * at a time through String1 and String2.
 */
namespace Accelerator.Utilities
{
    public class DoubleStringObject
    {
        private string string1;
        private string string2;
        
        public DoubleStringObject( string string1, string string2)
        {
            this.string1 = string1;
            this.string2 = string2;
        }

        public string String1
        {
            get { return string1; }
            set { string1 = value; }
        }

        public string String2
        {
            get { return string2; }
            set { string2 = value; }
        }

    }
}
