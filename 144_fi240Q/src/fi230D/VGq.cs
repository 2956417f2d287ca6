/*
 * Splits a type string into tokens: each of < , : > ( ) is a token of its own, and runs of other
 * characters come back trimmed. For example, array<int> yields array, <, int, > and then null.
 */
namespace fi230D
{
	using System;

	internal class VGq
	{
		private string text;
		private int position;

		public VGq(string text)
		{
			this.text = text;
			this.position = 0;
		}

		public void E(string expected)
		{
			if (!VVj.M(expected, this.f()))
			{
				throw new ow("", "Expected " + expected + " but statement ended prematurely.");
			}
		}

		public string f()
		{
			VVA builder = new VVA();
			while (this.position < this.text.Length)
			{
				char ch = this.text[this.position];
				if (ch == '<' || ch == ',' || ch == ':' || ch == '>' || ch == '(' || ch == ')')
				{
					if (builder.Q() == 0)
					{
						this.position++;
						return Convert.ToString(ch);
					}
					break;
				}
				builder.tc(ch);
				this.position++;
			}
			// null means the text is used up; a run of only spaces yields an empty string instead.
			return (builder.Q() == 0) ? null : builder.ToString().Trim();
		}

		public string G()
		{
			return this.text;
		}
	}
}
