/*
 * Holds one fact-to-value key pair for a variant dimension link. The optional watermark and
 * operator come from the fact-side key element in the link XML.
 */
using System;

namespace Accelerator.Core.GenericDimensions
{
    public class LSBIVariantDimensionLinkKey
    {
        private String facttablekey;
        private String valuetablekey;
        private String watermark;
        private OperatorType myOperator;

        public String FactTableKey
        {
            get { return facttablekey; }
            set { facttablekey = value; }
        }

        public OperatorType Operator
        {
            get { return myOperator; }
            set { myOperator = value; }
        }

        public String Watermark
        {
            get { return watermark; }
            set { watermark = value; }
        }

        public String ValueTableKey
        {
            get { return valuetablekey; }
            set { valuetablekey = value; }
        }
    }
}
