using System;
using System.Collections.Generic;
using System.Linq;

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Object representing the input recieved from the DocumentationWriterObjectFactory.
    /// Describes everything related to the data and where to save.
    /// </summary>
    public class DocumentationWriterInput
    {
        /// <summary>
        /// Gets or sets the solution name.
        /// </summary>
        /// <value>The name of the solution.</value>
        public string SolutionName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the meta data language code.
        /// </summary>
        /// <value>The meta data language code.</value>
        public string MetaDataLanguageCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the output file.
        /// </summary>
        /// <value>The name of the output file.</value>
        public string OutputFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the meta data file.
        /// </summary>
        /// <value>The name of the meta data file.</value>
        public string MetaDataFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the XMLA file.
        /// </summary>
        /// <value>The name of the XMLA file.</value>
        public string XMLAFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the data model file.
        /// </summary>
        /// <value>The name of the data model file.</value>
        public string DataModelFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the cube server to connect to.
        /// </summary>
        /// <value>The name of the cube server.</value>
        public string CubeServerName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the cube database.
        /// </summary>
        /// <value>The name of the cube database.</value>
        public string CubeDatabaseName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the meta data connection.
        /// </summary>
        /// <value>The name of the meta data connection.</value>
        public string MetaDataConnectionName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the transformations.
        /// </summary>
        /// <value>The transformations.</value>
        public List<DocumentationTransformation> Transformations
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to place a clear text on "hidden" elements.
        /// </summary>
        /// <value>
        /// <c>true</c> if [display hidden elements]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayHiddenElements
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [calculation expression clean up].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [calculation expression clean up]; otherwise, <c>false</c>.
        /// </value>
        public bool CalculationExpressionCleanup
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationWriterInput"/> class.
        /// </summary>
        public DocumentationWriterInput()
        {
            CalculationExpressionCleanup = true;
        }
    }
}
