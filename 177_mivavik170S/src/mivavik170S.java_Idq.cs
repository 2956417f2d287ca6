/*
 * Parses a shell-style command such as db.orders.find({a:1},{b:1}). h checks the first token
 * against db through Rz.xe. Tokens before find( are kept as prefixes, and the text inside the
 * parentheses becomes an IOs, which M returns. Any token after find, or a command with no find,
 * raises RU.
 */
using System;
using System.Runtime.CompilerServices;

namespace mivavik170S
{
	internal sealed class Idq
    {
		private readonly string command;
		private readonly AET tokenizer;
		private Idz parsed;
		public Idq(string command)
		{
			this.command = command;
			// Tokens split on "."; dots inside the find arguments are joined back in h().
			this.tokenizer = new AET(this.command, ".");
		}
		private bool HasMore()
		{
			bool more = this.tokenizer.OP();
			return more;
		}
		public void h()
		{
			if(!this.HasMore() || !Rz.xe("db", this.tokenizer.b()))
			{
				throw new RU("ShellCmdParser", "The command must start with the 'db' keyword.");
			}
			AAE<string> prefixes = new AAE<string>();
			while(this.HasMore())
			{
				string token = this.tokenizer.b();
				if(token != null)
				{
					if(token.StartsWith("find(") )
					{
						// For db.c.find({a.b:1}), the tokens find({a and b:1}) are joined into
						// find({a.b:1}).
						while(!token.EndsWith(")") && this.HasMore())
						{
							token = token + "." + this.tokenizer.b();
						}
						if(token.EndsWith(")"))
						{
							// The arguments start after the first '(' and the end bound is the
							// position of the final ')'.
							string arguments = AEl.D(token, token.IndexOf("(") + 1, token.Length - 1);
							parsed = new IOs(prefixes, arguments);
						} else
						{
							throw new RU("ShellCmdParser", Rz.mU("The command '{0}' is missing closing symbol ')'.", new string[] { token }));
						}
					} else if(parsed != null)
                    {
						throw new RU("ShellCmdParser", "Only the find command is currently supported.");
					} else
					{
						prefixes.Add(token);
					}
				}
			}
			if(parsed == null)
			{
				throw new RU("ShellCmdParser", "Only the find command is currently supported.");
			}
		}
		public Idz M()
		{
			Idz result = parsed;
			return result;
		}
		/// <summary>
		/// Splits at commas outside braces by tracking brace depth: "{a:1,b:2},{c:1}" gives two
		/// parts. The last part is added only if current.o() is positive, and null text adds no
		/// parts.
		/// </summary>
		public static string[] n(string text)
        {
			int depth = 0;
			AAE<string> parts = new AAE<string>();
			AEV current = new AEV();
			for(int index = 0; text != null && index < text.Length; index++)
			{
				char ch = text[index];
				if ('{' == ch)
				{
					depth++;
				}
				if ('}' == ch)
				{
					depth--;
				}
				if (',' == ch && 0 == depth)
            	{
					parts.Add(current.ToString());
					current.f(0);
				} else
				{
					current.OJ(ch);
				}
			}
			if(current.o() > 0)
			{
				parts.Add(current.ToString());
			}

			string[] result = parts.f(typeof(string));
			return result;
		}
	}
}
