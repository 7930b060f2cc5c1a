/*
 * Common base for the file rewriters. The constructor stores the path only when the file exists
 * and otherwise throws FileNotFoundException, so each subclass's RewriteFile can open filename
 * directly.
 */
using System.IO;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Utilities
{
    public abstract class MELMETIXViewAndAnalysisHandler
    {
        public abstract void RewriteFile(string connectionname);
        protected string filename = "";

        public MELMETIXViewAndAnalysisHandler(string filename)
        {
            if (File.Exists(filename))
            {
                this.filename = filename;
            }
            else
            {
                throw new FileNotFoundException("File not found: " + filename);
            }
        }
    }
}
