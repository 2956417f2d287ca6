/*
 * Writes parameter values into SQL text as literals. Resolve walks the tokens and finds each
 * parameter token's value with FindParameter, first by name and then by position. It writes that
 * value through FormatValue, which quotes the five listed type codes and doubles any embedded
 * single quotes. Numbering counts only the "?" markers.
 */
using System;

namespace DataProvider
{
	internal class ParameterResolver
	{
		public virtual string Resolve(string sql, TypedValueList parameters)
		{
			// SQL with no parameters is returned unchanged.
			if (parameters == null || parameters.E() <= 0)
			{
				return sql;
			}
			TokenStream tokens = new TokenStream(sql);
			SqlBuilder builder = new SqlBuilder();
			int position = 1;
			while (tokens.HasMoreTokens())
			{
				try
				{
					Token token = tokens.NextToken();
					bool flag = token.IsParameter();
					if (flag)
					{
						string text = token.Text;
						TypedValue value = ParameterResolver.FindParameter(position, text, parameters);
						// The positional counter moves on only after a token that passes the "?"
						// check, so the next positional lookup uses the next number.
						flag = StringUtil.tA("?", text);
						if (flag)
						{
							position++;
						}
						int length = token.Text.Length;
						string word = tokens.ReadWord();
						builder.NM(StringSlicer.g(word, 0, word.Length - length));
						builder.NM(this.FormatValue(value));
						// A single space is added back when the original SQL has whitespace at
						// index tokens.GetCount().
						flag = (builder.I() > 0 && tokens.GetCount() < sql.Length && Char.IsWhiteSpace(sql[tokens.GetCount()]));
						if (flag)
						{
							builder.NM(" ");
						}
						tokens.Reset();
					}
				}
				catch (Exception ex)
				{
					// Any failure in the loop, including a parameter that was not found, is
					// rethrown with source "Resolver" and the first exception kept as the inner
					// one.
					throw new DetailedException("Resolver", ex.Message, ex);
				}
			}
			builder.NM(tokens.ReadWord());
			return builder.ToString();
		}

		protected internal virtual string FormatValue(TypedValue value)
		{
			string text = value.ToText();
			string result;
			if (text == null)
			{
				// A null text form becomes the bare keyword NULL, without quotes.
				result = "NULL";
			}
			else
			{
				bool flag = this.RequiresQuotes(value.GetSize());
				if (flag)
				{
					SqlBuilder builder = new SqlBuilder(text.Length + 2);
					builder.NM("'");
					// Embedded quotes are doubled, so O'Brien is written as 'O''Brien'.
					builder.NM(text.Replace("'", "''"));
					builder.NM("'");
					result = builder.ToString();
				}
				else
				{
					result = text;
				}
			}
			return result;
		}

		protected internal bool RequiresQuotes(int typeCode)
		{
			// Only the codes listed here, taken from GetSize(), are quoted; any other code is
			// written as bare text.
			switch (typeCode)
			{
			case 5:
			case 6:
			case 16:
			case 17:
			case 23:
				return true;
			default:
				return false;
			}
		}

		public static TypedValue FindParameter(int position, string name, TypedValueList parameters)
		{
			if (name != null)
			{
				ItemListEnumerator<TypedValue> enumerator = parameters.W();
				try
				{
					while (enumerator.MoveNext())
					{
						TypedValue current = enumerator.Current;
						string text = current.GetText();
						// A leading @ is skipped on both sides, so "@id" and "id" are passed to
						// StringUtil.r from the same starting character.
						int startIndex = name.StartsWith("@") ? 1 : 0;
						int startIndex2 = text.StartsWith("@") ? 1 : 0;
						if (StringUtil.r(name, startIndex, text, startIndex2))
						{
							return current;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// When there is no name or no name matched, the value's text, without any @, is
			// checked against the position number, so "@2" serves position 2.
			ItemListEnumerator<TypedValue> enumerator2 = parameters.W();
			try
			{
				while (enumerator2.MoveNext())
				{
					TypedValue current2 = enumerator2.Current;
					string text = current2.GetText();
					int startIndex = text.StartsWith("@") ? 1 : 0;
					if (StringUtil.r(text, startIndex, string.Concat(position), 0))
					{
						return current2;
					}
				}
			}
			finally
			{
				if (enumerator2 != null)
				{
					((IDisposable)enumerator2).Dispose();
				}
			}
			// Neither lookup matched; the message reports the position even when the token was a
			// named parameter.
			throw new DetailedException("Resolver", ErrorFactory5.q("Parameter {0} was not found in the parameter collection.", new object[]
			{
				position
			}));
		}
	}
}
