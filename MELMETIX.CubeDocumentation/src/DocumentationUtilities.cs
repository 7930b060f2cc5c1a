using System;
using System.Linq;
using System.Xml;

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Utilities to make the code cleaner.
    /// </summary>
    public class DocumentationUtilities
    {
        /// <summary>
        /// Writes the decoration.
        /// </summary>
        /// <param name="sourceNode">The source node.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="translatedName">Name of the translated.</param>
        public static void WriteDecoration(XmlNode sourceNode, string name, string description, bool visible, string translatedName)
        {
            XmlAttribute nameAttribute = sourceNode.OwnerDocument.CreateAttribute("name");
            nameAttribute.Value = translatedName;
            XmlAttribute visibleAttribute = sourceNode.OwnerDocument.CreateAttribute("visible");
            visibleAttribute.Value = visible.ToString();
            if (description != null && String.IsNullOrEmpty(description) == false)
            {
                XmlAttribute descriptionAttribute = sourceNode.OwnerDocument.CreateAttribute("description");
                descriptionAttribute.InnerText = description;
                sourceNode.Attributes.Append(descriptionAttribute);
            }
            sourceNode.Attributes.Append(nameAttribute);
            sourceNode.Attributes.Append(visibleAttribute);
        }
    }
}
