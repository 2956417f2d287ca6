/*
 * Record subtype with three constructors; each forwards its arguments to a base constructor, and
 * the parameterless one passes zero.
 */
namespace App.Records
{
	
	internal class NamedRecord : Record
	{
		
		public NamedRecord() : base(0)
		{
		}
		public NamedRecord(int id, string name) : base(id, name)
		{
		}
		public NamedRecord(string name) : base(name)
		{
		}
	}
}
