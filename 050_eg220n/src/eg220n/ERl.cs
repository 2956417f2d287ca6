/*
 * Parses and holds the options of one statement after its leading keyword. The accepted forms are
 * CONNECTION SCHEMA CACHE, SCHEMA CACHE, MAX CONNECTIONS n, or a single target word that must end
 * the statement. K reads tokens from the Eqb parser, and each branch sets only its own field.
 * Fields not set keep their defaults of false, null and -1.
 */
using System;
using System.Data.Common;

namespace eg220n
{
	internal class ERl : EnZ
	{
		public ERl(Eqb parser, cIP context) : base(context)
		{
			K(parser);
		}

		private ERl(cIP context) : base(context)
		{
		}

		public void K(Eqb parser)
		{
			// Consumes the statement's first token; the next token is peeked with i() to choose
			// the branch.
			parser.B();
			EqE token = parser.i();
			bool flag = token.V("CONNECTION");
			if (flag)
			{
				parser.B();
				parser.f("SCHEMA");
				parser.f("CACHE");
				connectionCache = true;
			}
			else
			{
				bool flag2 = token.V("SCHEMA");
				if (flag2)
				{
					parser.B();
					parser.f("CACHE");
					schemaCache = true;
				}
				else
				{
					bool flag3 = token.V("MAX");
					if (flag3)
					{
						parser.B();
						parser.f("CONNECTIONS");
						// Any failure reading or parsing the count, such as a non-numeric token or
						// a value beyond int range, is reported as a syntax error naming that
						// token.
						try
						{
							token = parser.B();
							maxConnections = int.Parse(token.p);
						}
						catch (Exception)
						{
							throw parser.Y(EVb.e("Syntax error near [{0}]. Expected an integer value.", new object[]
							{
								token.p
							}));
						}
					}
					else
					{
						parser.B();
						target = token.p;
						// The statement must end after the target word; anything more is a syntax
						// error.
						bool flag4 = !parser.p();
						if (flag4)
						{
							throw parser.Y(EVb.e("Syntax error near [{0}]", new object[]
							{
								token.p
							}));
						}
					}
				}
			}
		}

		public bool e()
		{
			bool result = schemaCache;
			return result;
		}

		public bool D()
		{
			bool result = connectionCache;
			return result;
		}

		public string R()
		{
			string result = target;
			return result;
		}

		public int j()
		{
			int result = maxConnections;
			return result;
		}

		public override object XS()
		{
			ERl erl = new ERl(null);
			erl.vI(this);
			return erl;
		}

		protected override void vI(EnZ eval)
		{
			base.vI(eval);
			ERl erl = (ERl)eval;
			schemaCache = erl.schemaCache;
			maxConnections = erl.maxConnections;
			connectionCache = erl.connectionCache;
			target = erl.target;
		}

		public override void vn(Enw visitor)
		{
		}

		private bool schemaCache = false;

		private bool connectionCache = false;

		private string target = null;

		/// <summary>
		/// -1 means no MAX CONNECTIONS value was given.
		/// </summary>
		private int maxConnections = -1;
	}
}
