/*
 * Holds a user type's name b, field names C and field type strings B.
 */
using fensato;

namespace fensato
{
	internal sealed class UserType
	{
		public string b;
		public object[] C = null;
		public object[] B = null;
	}
}
