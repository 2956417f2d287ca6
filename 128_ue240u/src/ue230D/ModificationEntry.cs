/*
 * Stores a modification's type, DN and operation as strings, each empty by default; Clone makes a
 * shallow member-wise copy.
 */
namespace ue230D
{
	internal sealed class ModificationEntry : yvH
	{
		private string op;
	
		private string type;
	
		private string dn;

		public ModificationEntry()
		{
			this.type = "";
			this.dn = "";
			this.op = "";
		}
	
	
		public ModificationEntry(string type, string dn, string op)
		{
			this.type = type;
			this.dn = dn;
			this.op = op;
		}
		
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
	}
}
