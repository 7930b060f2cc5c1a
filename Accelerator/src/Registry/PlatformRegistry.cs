/*
 * Process-wide holder for three settings: the ERP database platform, the ERP database architecture
 * and the SSIS writer type. The properties store and return values as given, without checks. Each
 * keeps its type's default value until first set.
 */
using Accelerator.Core.SSIS.SsisWriter;

namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for PlatformRegistry.
	/// </summary>
	public class PlatformRegistry
	{
        private static PlatformRegistry instance;

        private PlatformRegistry()
        {
        }

        /// <summary>
        /// The static constructor creates the single instance before Instance is first read.
        /// </summary>
        static PlatformRegistry()
        {
            PlatformRegistry.instance = new PlatformRegistry();
        }

        public static PlatformRegistry Instance
        {
            get
            {
                return instance;
            }
        }

        public ErpDatabasePlatform DatabasePlatform
        {
            get
            {
                return this.databasePlatform;
            }
            set
            {
                this.databasePlatform = value;
            }
        }

        public Accelerator.Pages.ErpDatabaseArchitecture Architecture
        {
            get
            {
                return this.architecture;
            }
            set
            {
                this.architecture = value;
            }
        }

        public Accelerator.Core.SSIS.SsisWriter.SsisWriterType SsisWriterType
        {
            get
            {
                return this.ssisWriterType;
            }
            set
            {
                this.ssisWriterType = value;
            }
        }
        /// <summary>
        /// Backing fields for the properties above; nothing else in the class reads or writes them.
        /// </summary>
        private ErpDatabasePlatform databasePlatform;
        private Accelerator.Pages.ErpDatabaseArchitecture architecture;
        private Accelerator.Core.SSIS.SsisWriter.SsisWriterType ssisWriterType;
	}
}
