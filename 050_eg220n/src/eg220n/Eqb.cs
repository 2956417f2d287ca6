/*
 * A thin parser facade over an Eyc lexer built from the SQL text and an escape character,
 * backslash by default. Each method forwards to a single lexer call. Callers peek with i(),
 * consume with B(), expect a keyword with f(string), and read and set the position with f() and
 * D(int).
 */
using System;

namespace eg220n
{
	internal sealed class Eqb
	{
		public Eqb(string tk) : this(tk, '\\')
		{
		}

		public Eqb(string sql, char escape)
		{
			this.lexer = new Eyc(sql, escape);
		}

		public bool p()
		{
			bool result = this.lexer.Mu();
			return result;
		}

		public EqE i()
		{
			EqE result = this.lexer.O();
			return result;
		}

		public EqE[] e(int count)
		{
			EqE[] result = this.lexer.Q(count);
			return result;
		}

		public EqE B()
		{
			EqE result = this.lexer.N();
			return result;
		}

		public EqE V()
		{
			EqE result = this.lexer.V();
			return result;
		}

		/// <summary>
		/// Returns the lexer's exception rather than throwing it, so callers write throw
		/// parser.Y(...).
		/// </summary>
		public Exception Y(string msg)
		{
			Exception result = this.lexer.L(msg);
			return result;
		}

		public void f(string tok)
		{
			this.lexer.D(tok);
		}

		public void M(string tok)
		{
			this.lexer.M(tok);
		}

		public int f()
		{
			int result = this.lexer.D();
			return result;
		}

		public void D(int position)
		{
			this.lexer.t(position);
		}

		public EqE Q()
		{
			EqE result = this.lexer.M();
			return result;
		}

		public string w()
		{
			string result = this.lexer.f();
			return result;
		}

		public string g()
		{
			string result = this.lexer.a();
			return result;
		}

		public void M()
		{
			this.lexer.B();
		}

		public static string g(EqD ws, Enq force)
		{
			string result = Eyc.e(ws, force);
			return result;
		}

		private readonly Eyc lexer;
	}
}
