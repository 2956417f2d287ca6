/*
 * Wraps an EZT lexer built from the SQL text and passes every call straight through to it, so
 * parsers such as ERZ and EpE work through this class. The single-argument constructor uses
 * backslash as the escape character. o() returns the int that EpE reports in its syntax error, and
 * f(int) hands a position back to the lexer.
 */
using System;
using EvdeFen.ODBCm.amazonS3;

namespace sx230X
{
	public sealed class ERs
	{
		private readonly EZT lexer;

		public ERs(string sql)
			: this(sql, '\\')
		{
		}
		public ERs(string sql, char escape)
		{
			lexer = new EZT(sql, escape);
		}

		public bool u()
		{
			bool c = lexer.FH();
			return c;
		}

		public ERm t()
		{
			ERm c = lexer.u();
			return c;
		}

		public ERm[] P(int count)
		{
			ERm[] e = lexer.v(count);
			return e;
		}

		public ERm d()
		{
			ERm c = lexer.g();
			return c;
		}

		public ERm b()
		{
			ERm c = lexer.E();
			return c;
		}

		/// <summary>
		/// Builds the lexer's error instead of throwing it, so callers write throw scanner.o(...).
		/// </summary>
		public System.Exception o(string message)
		{
			System.Exception e = lexer.L(message);
			return e;
		}

		public void a(string text)
		{
			lexer.j(text);
		}

		public void k(string text)
		{
			lexer.k(text);
		}

		public int o()
		{
			int c = lexer.v();
			return c;
		}

		public void f(int position)
		{
			lexer.g(position);
		}

		public ERm g()
		{
			ERm c = lexer.d();
			return c;
		}

		public string E()
		{
			string c = lexer.i();
			return c;
		}

		public string i()
		{
			string c = lexer.P();
			return c;
		}

		public void h()
		{
			lexer.t();
		}

		public static string P(EpY dataType, EIB length)
		{
			string j = EZT.v(dataType, length);
			return j;
		}
	}
}
