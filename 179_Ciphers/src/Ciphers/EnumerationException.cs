/*
 * Exception type that JavaCollectionEnumeration throws when NextElement runs past the last
 * element.
 */
namespace Ciphers
{
	internal sealed class EnumerationException : System.Exception
	{
		internal EnumerationException() : base(StringTable.DecodeString(1115151956, 8, null))
		{
		}
	}
}
