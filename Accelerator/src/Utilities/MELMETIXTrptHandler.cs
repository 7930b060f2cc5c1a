/*
 * Handler whose rewrite always throws NotSupportedException, though construction still requires an
 * existing file.
 */
using System;

namespace Accelerator.Utilities
{
    public class MELMETIXTrptHandler : MELMETIXViewAndAnalysisHandler
    {
        public MELMETIXTrptHandler(string filename) : base(filename) { }

        public override void RewriteFile(string connectionname)
        {
            throw new NotSupportedException();
        }
    }
}
