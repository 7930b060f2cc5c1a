/*
 * Looks up translated captions for cube documentation in an XML language file named by
 * DocumentationWriterInput.MetaDataFileName. Each public method first ensures the file is loaded;
 * a loaded document is kept and reused until a different file name arrives. The method then builds
 * an XPath from the database (the connection name), the cube, and the nested dimension, measure,
 * hierarchy, level or display folder names. It ends in a child element named by the language code.
 * The text of the first match is returned, and when there is no file, no language code, no match,
 * or an unsupported element type, the untranslated name is returned instead.
 */
using System;
using System.Xml;

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Each overload reacts only to the types it handles; any other value makes it return the name
    /// unchanged without a lookup.
    /// </summary>
    public enum MetaDataElementType
    {
        Cube,
        Dimension,
        Measure,
        Calculation,
        Hierarchy,
        HierarchyLevel
    }

    public class Translator
    {

        /// <summary>
        /// Shared by every call and by all inputs. It is null after a failed load, and every lookup
        /// then falls back to the given name.
        /// </summary>
        public static XmlDocument metadataXml;
        /// <summary>
        /// The file name the current document was loaded from; a call with a different name
        /// replaces the document.
        /// </summary>
        private static string loadedMetaDataFileName;

        public static string TranslateCubeMetaDataElement(string cube, MetaDataElementType translateItemType, DocumentationWriterInput input)
        {
            // Only the Cube type is looked up here, at
            // languagedriver/database[@name=connection]/cube[@name=cube]/<language code>; any
            // other type returns cube itself.
            EnsureMetadataDocument(input.MetaDataFileName);

            XmlNode metaDataNode = null;
            if (metadataXml != null 
                && String.IsNullOrEmpty(input.MetaDataLanguageCode) == false)
                if (translateItemType == MetaDataElementType.Cube)
                    metaDataNode = metadataXml.SelectSingleNode("languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]/" + input.MetaDataLanguageCode);

            if (metaDataNode != null)
                return metaDataNode.InnerXml;

            return cube;
        }

        /// <summary>
        /// Translates the cube meta data element.
        /// </summary>
        /// <param name="cube">The cube.</param>
        /// <param name="translateItem">The translate item.</param>
        /// <param name="input">The input.</param>
        /// <returns>The translated meta data element.</returns>
        public static string TranslateCubeMetaDataElement(string cube, string translateItem, MetaDataElementType translateItemType, DocumentationWriterInput input)
        {
            EnsureMetadataDocument(input.MetaDataFileName);

            XmlNode metaDataNode = null;
            if (metadataXml != null && String.IsNullOrEmpty(input.MetaDataLanguageCode) == false)
            {
                // Only Measure and Dimension are handled here; for Hierarchy, for example,
                // metaDataNode stays null and translateItem is returned.
                if (translateItemType == MetaDataElementType.Measure)
                    metaDataNode = metadataXml.SelectSingleNode("languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]/measure[@name=" + XPathLiteral(translateItem) + "]/" + input.MetaDataLanguageCode);

                if (translateItemType == MetaDataElementType.Dimension)
                    metaDataNode = metadataXml.SelectSingleNode("languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]/dimension[@name=" + XPathLiteral(translateItem) + "]/" + input.MetaDataLanguageCode);
            }
            if (metaDataNode != null)
                return metaDataNode.InnerXml;
            else
                return translateItem;
        }

        /// <summary>
        /// Translates the cube's MetaDataDimension.
        /// </summary>
        /// <param name="cube">The cube.</param>
        /// <param name="translateItem">The translate item.</param>
        /// <param name="displayFolder">The display folder.</param>
        /// <param name="input">The input.</param>
        /// <returns>Translation.</returns>
        public static string TranslateCubeDimensionRelational(string cube, string translateItem, string displayFolder, DocumentationWriterInput input)
        {
            EnsureMetadataDocument(input.MetaDataFileName);

            XmlNode metaDataNode = null;
            // An empty display folder skips the lookup and returns translateItem.
            if (metadataXml != null && String.IsNullOrEmpty(input.MetaDataLanguageCode) == false && String.IsNullOrEmpty(displayFolder) == false)
            {
                // "Sales\\Regions" gives the two steps
                // displayfolder[@name='Sales']/displayfolder[@name='Regions']. Empty entries are
                // removed, so leading, trailing or doubled backslashes add no steps.
                var path = displayFolder.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                string XmlPath = "languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]" +
                                        "/dimension[@name=" + XPathLiteral(translateItem) + "]";
                for (int i = 0; i < path.Length; i++)
                    XmlPath = XmlPath + "/displayfolder[@name=" + XPathLiteral(path[i]) + "]";
                // The language code is appended as an element name and is not quoted, unlike the
                // names.
                XmlPath = XmlPath + "/" + input.MetaDataLanguageCode;
                // When several nodes match, SelectSingleNode returns the first in document order.
                metaDataNode = metadataXml.SelectSingleNode(XmlPath);
            }
            if (metaDataNode != null)
                return metaDataNode.InnerXml;
            else
                return translateItem;
        }

        /// <summary>
        /// Translates the cube meta data element.
        /// </summary>
        /// <param name="cube">The cube.</param>
        /// <param name="dimension">The dimension.</param>
        /// <param name="translateItem">The translate item.</param>
        /// <param name="input">The input.</param>
        /// <returns>Translation.</returns>
        public static string TranslateCubeMetaDataElement(string cube, string dimension, string translateItem, MetaDataElementType translateItemType, DocumentationWriterInput input)
        {
            EnsureMetadataDocument(input.MetaDataFileName);

            XmlNode metaDataNode = null;
            if (metadataXml != null && String.IsNullOrEmpty(input.MetaDataLanguageCode) == false)
            {
                // Only Hierarchy is handled; the path is cube, then dimension, then
                // hierarchy[@name=translateItem], then the language element.
                if (translateItemType == MetaDataElementType.Hierarchy)
                    metaDataNode = metadataXml.SelectSingleNode("languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]" +
                                                                    "/dimension[@name=" + XPathLiteral(dimension) + "]/hierarchy[@name=" + XPathLiteral(translateItem) + "]/" + input.MetaDataLanguageCode);
            }
            if (metaDataNode != null)
                return metaDataNode.InnerXml;
            else
                return translateItem;
        }

        /// <summary>
        /// Translates the cube meta data element.
        /// </summary>
        /// <param name="cube">The cube.</param>
        /// <param name="dimension">The dimension.</param>
        /// <param name="hierarchy">The hierarchy.</param>
        /// <param name="translateItem">The translate item.</param>
        /// <param name="input">The input.</param>
        /// <returns>Translation.</returns>
        public static string TranslateCubeMetaDataElement(string cube, string dimension, string hierarchy, string translateItem, MetaDataElementType translateItemType, DocumentationWriterInput input)
        {
            EnsureMetadataDocument(input.MetaDataFileName);

            XmlNode metaDataNode = null;
            if (metadataXml != null && String.IsNullOrEmpty(input.MetaDataLanguageCode) == false)
            {
                // Only HierarchyLevel is handled; the path goes one step deeper than in the
                // hierarchy overload, to level[@name=translateItem].
                if (translateItemType == MetaDataElementType.HierarchyLevel)
                    metaDataNode = metadataXml.SelectSingleNode("languagedriver/database[@name=" + XPathLiteral(input.MetaDataConnectionName) + "]/cube[@name=" + XPathLiteral(cube) + "]" +
                                                                    "/dimension[@name=" + XPathLiteral(dimension) + "]/hierarchy[@name=" + XPathLiteral(hierarchy) + "]/level[@name=" + XPathLiteral(translateItem) + "]/" + input.MetaDataLanguageCode);
            }
            if (metaDataNode != null)
                return metaDataNode.InnerXml;
            else
                return translateItem;
        }

        /// <summary>
        /// Ensures the meta data document.
        /// </summary>
        /// <param name="metaDataFileName">Name of the meta data file.</param>
        private static void EnsureMetadataDocument(string metaDataFileName)
        {
            try
            {
                // The file is loaded when none is held or when a different file name is requested.
                if (metadataXml == null || loadedMetaDataFileName != metaDataFileName)
                {
                    // The name is cleared before Load, so a failed load never leaves a remembered
                    // name alongside a broken document.
                    loadedMetaDataFileName = null;
                    metadataXml = new XmlDocument();
                    metadataXml.Load(metaDataFileName);
                    loadedMetaDataFileName = metaDataFileName;
                }
            }
            catch(Exception)
            {
                // Any exception, such as a missing or malformed file, ends here. With metadataXml
                // null, the next call tries to load again.
                metadataXml = null;
            }
        }

        /// <summary>
        /// Quotes a value as an XPath string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The XPath literal.</returns>
        internal static string XPathLiteral(string value)
        {
            // A null name becomes the empty literal '', which matches only an empty name
            // attribute.
            if (value == null)
                return "''";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // When both quote kinds occur, the value is split at each apostrophe: a'b"c becomes
            // concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
