/*
 * Derives from HmacBase, passing it a decoded table string and the given key; the parameterless
 * form passes null.
 */
namespace Ciphers
{
	internal sealed class CharTableD : HmacBase
	{
		internal static char[] SymbolTable;
		
		public CharTableD() : this((byte[]) null)
		{
		}
		
		public CharTableD(byte[] b) : 
			base(StringTable.DecodeString(1115148183, 4, null), b)
		{
		}
	}
}
