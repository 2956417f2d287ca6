/*
 * Wraps one string, empty by default, and copies it shallowly in Clone.
 */
namespace DataProvider{
	internal sealed class TextValue : BaseComponent
	{
		private string data;

		public TextValue(string val_a)
		{
			data = val_a;
		}

		public TextValue()
		{
			data = "";
		}
	
		public override object Clone()
		{
			object t = this.MemberwiseClone();
			return t;
		}
	}
}
