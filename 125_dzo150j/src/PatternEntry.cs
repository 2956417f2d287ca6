/*
 * A name and value pair with a pattern list that the first AddPattern creates; Matches is true
 * when any non-null pattern passes Gja.r against the text.
 */
namespace dzo150j
{
	internal sealed class PatternEntry
	{
		protected internal string name;

		protected internal string value;

		protected internal Gau patterns;

		public PatternEntry() : this("", "")
		{
		}

		public PatternEntry(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string GetName()
		{
			string a = name;
			return a;
		}

		public string GetValue()
		{
			string a = value;
			return a;
		}

		public void AddPattern(string pattern)
		{
			bool b = this.patterns == null;
			if (b)
			{
				this.patterns = new Gau();
			}
			this.patterns.Add((object)pattern);
		}

		public bool Matches(string text)
		{
			// With no pattern added, or for null text, nothing matches.
			if (this.patterns == null || text == null)
			{
				return false;
			}
			for (int b = 0; b < this.patterns.B(); b++)
			{
				string d = (string)this.patterns.m(b);
				if (d != null && Gja.r(text, d))
				{
					return true;
				}
			}
			return false;
		}
	}
}
