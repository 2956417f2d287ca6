/*
 * Wraps one string value, empty by default; Clone returns a shallow member-wise copy.
 */
namespace ue230D
{
	internal sealed class ModificationValue : yvH
	{
		private string value;
	
		public ModificationValue(string value)
		{
			this.value = value;
		}
	
		public ModificationValue()
		{
			this.value = "";
		}
		
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
	}
}
