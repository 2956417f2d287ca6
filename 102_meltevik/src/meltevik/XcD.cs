/*
 * Forwards EY and Ta to one private Xcr instance and returns their results unchanged.
 */
namespace meltevik {
	internal class XcD : Bk
	{
		private Xcr schema = new Xcr();
		
		public override XOn<string> EY()
		{
			XOn<string> r = schema.EY();
			return r;
		}

		public override string Ta(string b, vE t)
		{
			string r = schema.Ta(b, t);
			return r;
		}
	}
}
