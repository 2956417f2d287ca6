/*
 * Stores a name and value string pair, which F and o return. It also keeps an optional list of
 * patterns that B checks a value against through jRw.P.
 */
namespace djo160V {
    internal sealed class jUV
    {
		
		/// <summary>
		/// Defaults both name and value to empty strings rather than null.
		/// </summary>
		public jUV():this("", "")
		{
		}
		
		public jUV(string name, string value)
		{
			this.P = name;
			this.r = value;
		}
		
		public string F()
		{
			 string result = this.P;
			return result;
		}
		
		public string o()
		{
			 string result = r;
			return result;
		}
		
		
		public void  I(string pattern)
		{
			if (v == null)
			{
				v = new jXV();
			}
			v.Add((System.Object) pattern);
		}
		
		/// <summary>
		/// Returns true at the first non-null stored pattern for which jRw.P(value, pattern) holds.
		/// A null value or an empty pattern list gives false.
		/// </summary>
		public bool B(string value)
		{
			bool found;
			if (v == null || value == null)
			{
				found = false;
			}
			else
			{
				found = false;
				for (int i = 0; i < v.l(); i++)
				{
					System.String item = (System.String) v.m(i);
					if (item != null && jRw.P(value, item))
					{
						found = true;
						break;
					}
				}
			}
			
			return found;
		}
		
		protected internal string P;
		protected internal string r;
		
		protected internal jXV v;
	}
}
