/*
 * Evaluates a literal token. A token starting with @p refers to a positional parameter; any other
 * token is converted to a number, or kept as text when quoting is on.
 */
using System;
namespace QueryRewriting
{
	internal sealed class LiteralNode : ExpressionNode
	{
		private string text;
		internal int tokenIndex;
		public LiteralNode(int position, string text, int options) : base(options)
		{
			tokenIndex = position;
			this.text = text;
		}
		protected internal override object Evaluate(string[] parameters)
		{
			object result;
			try
			{
				if (text.StartsWith("@p"))
				{
					string indexText = StringSlice.h(text, 2);
					// The text after @p goes through StringUtil.nJ and is lowered by one. An index
					// out of range skips the lookup, and the token falls through to the literal
					// handling below.
					int index = StringUtil.nJ(indexText, -1) - 1;
					if (parameters != null && parameters.Length > index && index > -1)
					{
						string value = parameters[index];
						try
						{
							// Conversion with StringUtil.nE needs an unquoted node and a value
							// without surrounding quotes. If the conversion throws, the value is
							// returned as text with its quotes stripped.
							if (!StringUtil.uu(value) && !IsQuoted() && !LiteralNode.HasQuotes(value))
							{
								return StringUtil.nE(value, 0.0);
							}
						}
						catch (Exception)
						{
						}
						return LiteralNode.StripQuotes(value);
					}
				}
				if (IsQuoted())
				{
					result = text;
				}
				else
				{
					result = StringUtil.nF(text, 0.0);
				}
			}
			catch (Exception e)
			{
				// Any failure is rethrown with this token's position.
				throw new EvaluationException(tokenIndex, "Unable to convert the value [" + text + "] to a double.", e);
			}
			return result;
		}
		public override int Position()
		{
			int position = tokenIndex;
			return position;
		}
		private static bool HasQuotes(string value)
		{
			// Both ends must carry the same kind of quote and the length must be at least 2, so a
			// lone ' does not count as quoted.
			bool result = !StringUtil.uu(value) && ((value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2) || (value.StartsWith("\"") && value.EndsWith("\"") && value.Length >= 2));
			return result;
		}
		private static string StripQuotes(string value)
		{
			string result;
			if (LiteralNode.HasQuotes(value))
			{
				result = StringSlice.s(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}
	}
}
