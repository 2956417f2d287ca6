/*
 * An immutable lexer token holding its text p, its kind k, a quoted flag and two extra strings.
 * Text comparisons go through aKK.p, and the hash lowercases the text. Static fields hold shared
 * tokens for the empty symbol, NULL, ?, braces, parentheses and the period.
 */
using System;

namespace eg220n
{
	internal sealed class EqE
	{
		public EqE(string tk, Equ tp) : this(tk, false, null, null, tp)
		{
		}

		public EqE(string tk, bool quo, string qua, string qlf, Equ tp)
		{
			this.k = tp;
			this.p = tk;
			this.erg = quo;
			this.w = qua;
			this.q = qlf;
		}

		public bool j()
		{
			bool result = this.Equals(EqE.O);
			return result;
		}

		public override string ToString()
		{
			string result = this.p;
			return result;
		}

		/// <summary>
		/// Matches only unquoted Sym tokens whose text equals tk under aKK.p.
		/// </summary>
		public bool c(string tk)
		{
			return this.k == Equ.Sym && !this.erg && aKK.p(this.p, tk);
		}

		public override int GetHashCode()
		{
			int num = 7;
			num = 97 * num + this.k.GetHashCode();
			num = 97 * num + this.p.ToLower().GetHashCode();
			return num;
		}

		/// <summary>
		/// Against another token, both the text and the kind must match; against a string, only the
		/// text is compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool result;
			if (obj is EqE)
			{
				EqE eqE = (EqE)obj;
				result = (aKK.p(this.p, eqE.p) && eqE.k == this.k);
			}
			else
			{
				if (obj is string)
				{
					string tk = (string)obj;
					result = aKK.p(this.p, tk);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		public bool V(string tk)
		{
			return aKK.p(this.p, tk);
		}

		/// <summary>
		/// True for a token equal to ?, for any Param token, and for a Sym token whose text starts
		/// with '@'.
		/// </summary>
		public bool L()
		{
			return this.Equals(EqE.e) || this.k == Equ.Param || (this.k == Equ.Sym && this.p.StartsWith("@"));
		}

		public readonly Equ k;

		public readonly string p;

		public readonly bool erg;

		public readonly string w;

		public readonly string q;

		public static EqE O = new EqE("", Equ.Sym);

		public static EqE s = new EqE("NULL", Equ.Null);

		public static EqE e = new EqE("?", Equ.Param);

		public static EqE a = new EqE("{", Equ.TdsLeft);

		public static EqE u = new EqE("}", Equ.TdsRight);

		public static EqE T = new EqE("(", Equ.OParen);

		public static EqE K = new EqE(")", Equ.CParen);

		public static EqE J = new EqE(".", Equ.Period);
	}
}
