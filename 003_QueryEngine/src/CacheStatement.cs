/*
 * Parses and holds a cache setting statement in its public constructor. SCHEMA CACHE turns
 * cacheEnabled on, and MAX CONNECTIONS followed by an integer stores that integer in
 * maxConnections. Clone copies both fields through the private constructor.
 */
using System;
namespace QueryEngine
{
	internal class CacheStatement : ISqlExpression
	{
		private bool cacheEnabled = false;

		/// <summary>
		/// Stays -1 unless a MAX CONNECTIONS clause was parsed.
		/// </summary>
		private int maxConnections = -1;

		private CacheStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public CacheStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			Parse(tokens);
		}

		public override object Clone()
		{
			CacheStatement copy = new CacheStatement(null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			base.CopyFrom(other);
			CacheStatement source = (CacheStatement)other;
			cacheEnabled = source.cacheEnabled;
			maxConnections = source.maxConnections;
		}

		public void Parse(AggregateFormatter tokens)
		{
			tokens.y();
			SqlToken token = tokens.I();
			if (token.Equals("SCHEMA"))
			{
				tokens.y();
				tokens.D("CACHE");
				cacheEnabled = true;
			}
			else if (token.Equals("MAX"))
			{
				tokens.y();
				tokens.D("CONNECTIONS");
				// Any exception here, including a non-numeric or out-of-range value, is reported
				// as a syntax error that quotes the token text.
				try
				{
					token = tokens.y();
					maxConnections = int.Parse(token.Text);
				}
				catch (global::System.Exception)
				{
					throw tokens.Di(ErrorFactory2.v("Syntax error near [{0}]. Expected an integer value.", new object[] { token.Text }));
				}
			}
			else
			{
				throw tokens.Di(ErrorFactory2.v("Syntax error near [{0}]", new object[] { token.Text }));
			}
		}

		public bool IsCacheEnabled()
		{
			return cacheEnabled;
		}

		public int GetMaxConnections()
		{
			return maxConnections;
		}

		/// <summary>
		/// Nothing inside a cache statement is visited.
		/// </summary>
		public override void Accept(IVisitor visitor)
		{
		}
	}
}
