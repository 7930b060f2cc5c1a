using System;

namespace Accelerator
{
    /// <summary>
    /// 
    /// @brief Class holding metadata about a Business Area
    /// </summary>
    public class BusinessArea
    {
        string name;
        string licenseKey;
        bool included;
        string documentsfolder;
        private bool selectedDefault = true;


        /// <summary>
        /// License key
        /// </summary>
        public string LicenseKey
        {
            get { return licenseKey; }
            set { licenseKey = value; }
        }
        /// <summary>
        /// Get and Set Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Documentfolder
        /// </summary>
        public string DocumentsFolder
        {
            get { return documentsfolder; }
            set { documentsfolder = value; }
        }
        /// <summary>
        /// Is default selected
        /// </summary>
        public bool SelectedDefault
        {
            get { return selectedDefault; }
            set { selectedDefault = value; }
        }

        /// <summary>
        /// Get or Set is included
        /// </summary>
        public bool Included
        {
            get { return included; }
            set { included = value; }
        }

        /// <summary>
        /// Class Business area
        /// </summary>
        public BusinessArea()
        {
        }



        public override bool Equals(object obj)
        {
            return ((BusinessArea)obj).licenseKey.Equals(this.licenseKey);
        }
    }
}
