/*
 * Wraps one string, empty by default, and offers a memberwise Clone.
 */
namespace QueryRewriting
{
	internal sealed class TextValue : KeyBase
	{
		public TextValue(string _cert)
		{
			this.value = _cert;
		}

		public TextValue()
		{
			this.value = "";
		}

		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private string value;
	}
}
