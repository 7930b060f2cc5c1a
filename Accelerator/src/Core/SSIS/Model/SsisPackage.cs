/*
 * Holds a package name and creation time, with a Clone that copies both; unlike the model classes,
 * it is not marked Serializable.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    public class SsisPackage : ICloneable
    {
        private string packageName = "";
        /// <summary>
        /// Defaults to the local time when the object is made; a repository sets it to the
        /// package's own creation date.
        /// </summary>
        private DateTime createdDate = DateTime.Now;

        public DateTime CreatedDate { get => createdDate; set => createdDate = value; }
        public string PackageName { get => packageName; set => packageName = value; }

        public object Clone()
        {
            SsisPackage result = new SsisPackage();

            result.CreatedDate = this.CreatedDate;
            result.PackageName = this.PackageName;
            return result;
        }
    }
}
