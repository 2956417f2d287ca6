/*
 * Parses and stores one option statement: CONNECTION SCHEMA CACHE, SCHEMA CACHE, MAX CONNECTIONS
 * followed by an integer, or a single target word. W reads the keyword and sets one of the four
 * fields, leaving the others at their defaults of false, false, null and -1. The statement has no
 * child parts, so BZ visits nothing.
 */
using System;

namespace sx230X
{
	public class ERo : EII
	{
		private bool schemaCache = false;

		private bool connectionSchemaCache = false;

		private string target = null;

		/// <summary>
		/// Stays -1 unless the MAX CONNECTIONS form was parsed.
		/// </summary>
		private int maxConnections = -1;

		public ERo(ERs parser, IU context) : base(context)
		{
			this.W(parser);
		}

		private ERo(IU context) : base(context)
		{
		}

		public void W(ERs parser)
		{
			parser.d();
			ERm token = parser.t();
			if (token.C("CONNECTION"))
			{
				parser.d();
				parser.a("SCHEMA");
				parser.a("CACHE");
				this.connectionSchemaCache = true;
				return;
			}
			if (token.C("SCHEMA"))
			{
				parser.d();
				parser.a("CACHE");
				this.schemaCache = true;
				return;
			}
			if (token.C("MAX"))
			{
				parser.d();
				parser.a("CONNECTIONS");
				try
				{
					token = parser.d();
					// A failed int.Parse, such as for "abc" or a value outside the int range,
					// becomes a syntax error that names the token.
					this.maxConnections = int.Parse(token.A);
				}
				catch (System.Exception)
				{
					throw parser.o(EKU.L("Syntax error near [{0}]. Expected an integer value.", new object[]
					{
						token.A
					}));
				}
				return;
			}
			parser.d();
			this.target = token.A;
			// Any other keyword is taken as the target, and parser.u() must then hold or the
			// statement is rejected.
			if (!parser.u())
			{
				throw parser.o(EKU.L("Syntax error near [{0}]", new object[]
				{
					token.A
				}));
			}
		}

		public bool u()
		{
			return this.schemaCache;
		}

		public bool d()
		{
			return this.connectionSchemaCache;
		}

		public string r()
		{
			return this.target;
		}

		public int C()
		{
			return this.maxConnections;
		}

		public override object lG()
		{
			ERo copy = new ERo(null);
			copy.Sy(this);
			return copy;
		}

		/// <summary>
		/// All four options are carried over.
		/// </summary>
		protected override void Sy(EII other)
		{
			base.Sy(other);
			ERo source = (ERo)other;
			this.schemaCache = source.schemaCache;
			this.connectionSchemaCache = source.connectionSchemaCache;
			this.target = source.target;
			this.maxConnections = source.maxConnections;
		}

		public override void BZ(EIx visitor)
		{
		}
	}
}
