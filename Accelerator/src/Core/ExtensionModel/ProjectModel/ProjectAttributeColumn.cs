/*
 * Wraps one column name, which can be changed later; instances come only from the static factory
 * because the constructor is private.
 */
namespace Accelerator.Core.ExtensionModel.ProjectModel
{
    public class ProjectAttributeColumn
    {
        private ProjectAttributeColumn(string name)
        {
            this.Name = name;
        }
        public static ProjectAttributeColumn CreateInstance(string name)
        {
            return new ProjectAttributeColumn(name);
        }
        /// <summary>
        /// Any value is stored as given, including null or empty.
        /// </summary>
        public string Name { get; set; }

    }

}
