/*
 * Groups SSIS pipeline component metadata: a start component, an end component, and a list of
 * components. Start and end begin as null and the list begins empty. All three are settable, and
 * callers fill them in.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisPump
    {
        IDTSComponentMetaData90 startComponent = null;

        public IDTSComponentMetaData90 StartComponent
        {
            get { return startComponent; }
            set { startComponent = value; }
        }
        IDTSComponentMetaData90 endComponent = null;

        public IDTSComponentMetaData90 EndComponent
        {
            get { return endComponent; }
            set { endComponent = value; }
        }

        List<IDTSComponentMetaData90> components = new List<IDTSComponentMetaData90>();

        public List<IDTSComponentMetaData90> Components
        {
            get { return components; }
            set { components = value; }
        }
    }
}
