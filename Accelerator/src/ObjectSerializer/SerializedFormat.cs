/*
 * Objects serialize either as binary or as a document.
 */
namespace ObjectSerializer
{
	public enum SerializedFormat
	{
		Binary,
		Document
	}
}
