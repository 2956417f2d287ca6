using System;

namespace rno150J
{
	internal sealed class pXF : MM
	{
		// Fields
		public bool I = false;
		public bool a = false;

		// Constructors
		public pXF(MZ lexer)
		{
			MS token = lexer.l();
			if (token.Equals("case") && !token.u)
			{
				lexer.A();
				ParseCase(lexer);

				while (!lexer.Bj())
				{
					token = lexer.A();
					if (token.H())
					{
						break;
					}
				}
				I = true;
			}
			else
			{
				u(lexer, false);
				I = AllColumnsAreFunctions(lexer);
				a = (!(I)) && (O == null || O.Length == 0);
			}
		}

		/// <summary>
		/// Counts MO columns only when O is empty. No MO columns gives false, all MO gives true,
		/// and a mix throws the exception from lexer.H.
		/// </summary>
		private bool AllColumnsAreFunctions(MZ lexer)
		{
			int i = 0;
			if (O == null || O.Length == 0)
			{
				XFN<YZ> columns = ((YY)this).u.D();
				try
				{
					while (columns.MoveNext())
					{
						if (columns.Current is MO)
						{
							i++;
						}
					}
				}
				finally
				{
					if (columns != null)
					{
						((IDisposable)columns).Dispose();
					}
				}
				if (i > 0)
				{
					if (i == ((YY)this).u.X())
					{
						return true;
					}
					else
					{
						throw lexer.H("Expected functions in SELECT clause.");
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each pass parses a condition with p, expects 'then', parses one result, and appends the
		/// condition and the result to P and T at the same index; the loop stops after 'end'.
		/// </summary>
		private void ParseCase(MZ lexer)
		{
			YZ[] columns = new YZ[1];
			pXO caseColumn = new pXO("");
			MS token = lexer.l();
			if (token.Equals("when"))
			{
				lexer.A();
				caseColumn.P = new XFW<MG>();
				caseColumn.T = new XFW<YZ>();
				while (!lexer.Bj())
				{
					MG expr = p(lexer);
					lexer.S("then");
					lexer.A();
					columns = new YZ[1];
					f(lexer, true, null, columns);
					caseColumn.P.Add(expr);
					caseColumn.T.Add(columns[0]);
					token = lexer.l();
					if (token.Equals("else"))
					{
						lexer.A();
						lexer.A();
						columns = new YZ[1];
						f(lexer, true, null, columns);
						caseColumn.S = columns[0];
					}
					token = lexer.A();
					if (token.Equals("end"))
					{
						break;
					}
				}
				// After 'end' an optional 'as' is skipped, and the next token's F becomes C.
				token = lexer.A();
				if (token.Equals("as"))
				{
					token = lexer.A();
				}
				caseColumn.C = token.F;
				((YY)this).u.Add(caseColumn);
			}
			else
			{
				lexer.H("Expected 'WHEN' clause.");
			}
		}

	} // End of class

}
