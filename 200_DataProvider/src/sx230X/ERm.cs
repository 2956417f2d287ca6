/*
 * Represents one scanned SQL token: a type B, text A, a delimited flag F and two optional strings,
 * with shared static instances for common symbols. Text comparison always goes through TTh.f.
 * Equals against a token also requires the same type, while Equals against a string compares text
 * only. GetHashCode mixes the type with the lower-cased text.
 */
using System;
using EvdeFen.ODBCm.amazonS3;
// Represents SQL tokens, both non-terminal and terminal symbols, apart from literals

namespace sx230X
{
	public sealed class ERm
	{
		public static ERm n = new ERm("", EpJ.Undefined);

		public static ERm J = new ERm("NULL", EpJ.Null);

		public static ERm I = new ERm("?", EpJ.Parameter);

		public static ERm G = new ERm("{", EpJ.LeftBrace);

		public static ERm w = new ERm("}", EpJ.RightBrace);

		public static ERm x = new ERm("(", EpJ.LeftParen);

		public static ERm V = new ERm(")", EpJ.RightParen);

		public static ERm m = new ERm(".", EpJ.Dot);
		public readonly EpJ B;

		public readonly string A;

		public readonly bool F;

		public readonly string ccq;

		public readonly string e;

		public ERm(string value, EpJ type)
			: this(value, false, (string)null, (string)null, type)
		{
		}

		public ERm(string value, bool delimited, string setQuantifier, string tableName, EpJ type)
		{
			B = type;
			A = value;
			F = delimited;
			ccq = setQuantifier;
			e = tableName;
		}

		/// <summary>
		/// True only for an Undefined token whose text TTh.f accepts against the empty text of n.
		/// </summary>
		public bool P()
		{
			bool b = Equals(n);
			return b;
		}

		public override string ToString()
		{
			string b = A;
			return b;
		}

		/// <summary>
		/// Only a non-delimited token of Undefined type can match, so a delimited token never
		/// matches.
		/// </summary>
		public bool a(string text)
		{
			bool c;
			bool f = B == EpJ.Undefined;
			if (!f)
			{
				c = false;
			}
			else
			{
				f = !F;
				if (!f)
				{
					c = false;
				}
				else
				{
					c = TTh.f(A, text);
				}
			}
			return c;
		}

		public override int GetHashCode()
		{
			int hash = 7;
			hash = 97 * hash + B.GetHashCode();
			hash = 97 * hash + A.ToLower().GetHashCode();
			int c = hash;
			return c;
		}

		public override bool Equals(object obj)
		{
			ERm other;

			string text;

			bool result;

			bool i = !(obj is ERm);
			if (!i)
			{
				other = (ERm)obj;
				result = TTh.f(A, other.A) & other.B == B;
			}
			else
			{
				i = !(obj is string);
				if (!i)
				{
					text = (string)obj;
					result = TTh.f(A, text);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		public bool C(string text)
		{
			bool c = TTh.f(A, text);
			return c;
		}

		public bool u()
		{
			bool b = Equals(I) || B == EpJ.Parameter || B == EpJ.Undefined && A.StartsWith("@");
			return b;
		}
	}
}
