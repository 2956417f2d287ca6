/*
 * Parses and holds one option clause of the statement that CommandParameter maps to
 * stmtDROP_DATABASE. The token from M decides whether the clause sets the connection flag, the
 * schema flag or a connection count; any other token is kept as text. The parsing constructor does
 * all the work once, the getters only read the stored fields, and Clone copies them without
 * reparsing.
 */
using System;

namespace QueryEngine
{
	/// <summary>DROP DATABASE statement.</summary>
	/// <remarks>DROP DATABASE statement.</remarks>
	internal class CacheOption : DbObject
	{
		private CacheOption(EmptyDialect options) : base(options)
		{
		}

		public CacheOption(SqlText lexer, EmptyDialect options) : base(options)
		{
			this.ParseOption(lexer);
		}

		public void ParseOption(SqlText lexer)
		{
			lexer.R();
			ParameterToken tok = lexer.M();
			// Each keyword branch returns early, so a parse sets only one of the four fields and
			// the rest keep their defaults.
			if (tok.I("CONNECTION"))
			{
				lexer.R();
				lexer.n("SCHEMA");
				lexer.n("CACHE");
				this.isConnection = true;
				return;
			}
			if (tok.I("SCHEMA"))
			{
				lexer.R();
				lexer.n("CACHE");
				this.isSchema = true;
				return;
			}
			if (tok.I("MAX"))
			{
				lexer.R();
				lexer.n("CONNECTIONS");
				try
				{
					tok = lexer.R();
					// int.Parse throws on non-numeric or out-of-range text such as 99999999999,
					// and the catch turns any such failure into the integer syntax error.
					this.maxConnections = int.Parse(tok.ese);
					return;
				}
				catch (Exception)
				{
					throw lexer.W(ExceptionFactory3.H("Syntax error near [{0}]. Expected an integer value.", new object[]
					{
						tok.ese
					}));
				}
			}
			lexer.R();
			this.limitText = tok.ese;
			if (!lexer.Y())
			{
				throw lexer.W(ExceptionFactory3.H("Syntax error near [{0}]", new object[]
				{
					tok.ese
				}));
			}
		}

		public bool IsSchema()
		{
			return this.isSchema;
		}

		public bool IsConnection()
		{
			return this.isConnection;
		}

		public string GetLimitText()
		{
			return this.limitText;
		}

		public int GetMaxConnections()
		{
			return this.maxConnections;
		}

		public override object Clone()
		{
			CacheOption clone = new CacheOption(null);
			clone.CopyFrom(this);
			return clone;
		}

		protected override void CopyFrom(DbObject src)
		{
			base.CopyFrom(src);
			CacheOption s = (CacheOption)src;
			this.isSchema = s.isSchema;
			this.isConnection = s.isConnection;
			this.limitText = s.limitText;
			this.maxConnections = s.maxConnections;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		private bool isSchema = false;

		private bool isConnection = false;

		private string limitText = null;

		/// <summary>
		/// Stays -1 unless the MAX branch parsed a number.
		/// </summary>
		private int maxConnections = -1;
	}
}
