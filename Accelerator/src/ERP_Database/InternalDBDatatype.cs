/*
 * Holds a column's type name with its length, precision and scale as plain settable values, which
 * the Excel reader fills directly for its nvarchar fallback, and renders all four as one text line
 * through ToString.
 */
namespace Accelerator.ERP_Database
{
    public class InternalDBDatatype
    {
        private string datatype;
        private int length;
        private int precision;
        private int scale;

        public string Datatype
        {
            get 
            { 
                return datatype; 
            }
            set 
            { 
                datatype = value; 
            }
        }

        public int Precision
        {
            get 
            { 
                return precision; 
            }
            set 
            { 
                precision = value; 
            }
        }

        public int Length
        {
            get 
            { 
                return length; 
            }
            set 
            { 
                length = value; 
            }
        }

        public int Scale
        {
            get 
            { 
                return scale; 
            }
            set 
            { 
                scale = value; 
            }
        }

        public override string ToString()
        {
            // The order in the text is type, precision, scale, length; for example nvarchar with
            // length 4000 and zero precision and scale gives nvarchar:P(0):S(0):L(4000).
            return string.Format("{0}:P({1}):S({2}):L({3})", datatype, precision, scale, length);
        }
    }
}
