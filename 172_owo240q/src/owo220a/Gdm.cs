/*
 * Rewrites a SQL statement so that every parameter becomes a plain "?", and records each
 * parameter's name by position. D() must run before D(int) or U(), since they read the map it
 * fills.
 */
namespace owo220a
{
	internal class Gdm
	{
		private string sql;
		private VBG<int, string> parameterNames;

		public Gdm(string statement)
		{
			this.sql = statement;
			parameterNames = new VBG<int, string>();
		}

		public string D()
		{
			VCR builder = new VCR();
			XjR tokenizer = new XjR(this.sql);
			int index = 0;
			while (!tokenizer.j())
			{
				XjC token = tokenizer.t();
				if (token.W == Xdd.Parameter)
				{
					if (IF.Uj(token.q, "?"))
					{
						// An unnamed ? is named by its 1-based position; e.g. the second parameter
						// is named "2".
						parameterNames.cu(index, IF.UK(index + 1));
					}
					else
					{
						parameterNames.cu(index, token.q);
					}
					builder.AT("? ");
					index++;
				}
				else if (token.G)
				{
					builder.AT(token.bsu).AT(token.q).AT(token.I).AT(" ");
				}
				else
				{
					builder.AT(token.q).AT(" ");
				}
			}
			return builder.ToString();
		}

		public string D(int index)
		{
			if (!parameterNames.ContainsKey(index))
			{
				// Positions never seen by D() give null.
				return null;
			}
			return parameterNames.C(index);
		}

		public int U()
		{
			return parameterNames.j();
		}
	}
}
