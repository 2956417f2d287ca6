/*
 * Parses an infix expression into a tree of ExpressionNode objects with an operator-precedence
 * algorithm using two stacks, then evaluates the tree against positional parameters and formats
 * the result. Operator codes carry their precedence in the tens group, where a lower group binds
 * tighter. Codes 1 and 2 mark parentheses, and 100000 is a stop mark larger than every operator
 * code. Literal tokens become LiteralNode, raw tokens become RawTextNode, and operators join
 * operands into UnaryNode or BinaryExpression. The root keeps the code of the operator applied
 * last, and EvaluateToString uses it to decide between true/false and numeric output.
 */
using System;
namespace QueryRewriting
{
	internal abstract class ExpressionNode
	{
		/// <summary>
		/// Bit 1 turns on formatted output and bit 2 turns on quoted literals, as IsFormatted and
		/// IsQuoted test.
		/// </summary>
		protected internal int Options = 0;
		/// <summary>
		/// Set only on the root by ParseTokens; -1 means no operator was recorded.
		/// </summary>
		internal int OperatorCode = -1;
		public abstract int Position();
		protected internal abstract object Evaluate(string[] parameters);
		protected internal ExpressionNode(int options) : base()
		{
			Options = options;
		}
		public static ExpressionNode Parse(string expression)
		{
			ExpressionNode result = ParseTokens(expression, 0);
			return result;
		}
		public static ExpressionNode ParseTokens(string expression, int options)
		{
			ExpressionNode result;
			// When StringUtil.uu holds for the expression, no tree is built and null is returned.
			if (StringUtil.uu(expression))
			{
				result = null;
			}
			else
			{
				int lastOperator = -1;
				ValueStack operands = new ValueStack();
				ValueStack operators = new ValueStack();
				operators.i(100000);
				ExpressionTokenizer tokenizer = new ExpressionTokenizer(expression, options);
				int code = 100000;
				// previousType holds the type of the token before the current one, which
				// GetOperatorCode uses to tell binary minus from unary minus.
				int previousType = -1;
				try
				{
					string token;
					while (tokenizer.HasMore())
					{
						token = tokenizer.NextToken();
						switch (tokenizer.GetTokenType())
						{
						case 1:
							code = ExpressionNode.GetOperatorCode(token, previousType, code);
							// Example: for * (31) the limit is 40, so pending codes 11 to 39 are
							// applied first, which keeps operators of the same group left to
							// right; for + (41) the limit is 50. Unary codes give 20, which is
							// lowered to 10, so nothing is applied and a prefix operator waits for
							// its operand.
							if (code > 10)
							{
								int limit = (code / 10 + 1) * 10;
								if (limit == 20)
								{
									limit = 10;
								}
								int top;
								while ((top = PopInt(operators)) < limit && top > 10)
								{
									ExpressionNode.ApplyOperator(operands, top, options);
								}
								// The value that ended the loop is handed back ahead of the new
								// code so that it is not lost.
								operators.i(top);
								operators.i(code);
							}
							else
							{
								// An opening parenthesis is kept as code 1 so that a later ) knows
								// where to stop.
								if (code == 1)
								{
									operators.i(code);
								}
								else
								{
									if (code == 2)
									{
										int top;
										// A closing parenthesis applies every pending code above
										// 10, and the loop ends on the matching code 1, which is
										// not kept.
										while ((top = PopInt(operators)) > 10)
										{
											lastOperator = top;
											ExpressionNode.ApplyOperator(operands, top, options);
										}
									}
								}
							}
							break;
						case 2:
							operands.i(new LiteralNode(tokenizer.GetPosition(), token, options));
							break;
						case 3:
							operands.i(new RawTextNode(tokenizer.GetPosition(), token, options));
							break;
						default:
							throw new EvaluationException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
						}
						previousType = tokenizer.GetTokenType();
					}
					// After the last token, the remaining operators are applied until the stop
					// mark 100000 comes up.
					while ((code = PopInt(operators)) < 100000)
					{
						lastOperator = code;
						ExpressionNode.ApplyOperator(operands, code, options);
					}
				}
				catch (EvaluationException ex)
				{
					// An error raised without a position gets the tokenizer's current position
					// before it is rethrown; any other exception is wrapped with that position.
					if (ex.GetPosition() == -1)
					{
						ex.SetPosition(tokenizer.GetPosition());
					}
					throw;
				}
				catch (Exception e)
				{
					throw new EvaluationException(tokenizer.GetPosition(), StringUtil.hR(e));
				}
				// Any operand count other than one fails, for example two operands with no
				// operator between them.
				if (operands.N() != 1)
				{
					throw new EvaluationException(-1, "Invalid expression");
				}
				ExpressionNode root = (ExpressionNode)operands.i();
				// Only the ) loop and the final loop record lastOperator, so this is the code of
				// the operator that either of them applied last.
				root.OperatorCode = lastOperator;
				result = root;
			}
			return result;
		}
		private static int PopInt(ValueStack stack)
		{
			int result = (int)stack.i();
			return result;
		}
		private static int GetOperatorCode(string token, int previousType, int previousCode)
		{
			int result;
			if (token.Equals("("))
			{
				result = 1;
			}
			else if (token.Equals(")"))
			{
				result = 2;
			}
			else if (token.Equals("-") || token.Equals("−"))
			{
				// Minus is binary (42) after an operand or right after ")"; otherwise it is unary
				// negation (11), as after "(" or at the start.
				result = ((previousType == 2 || previousCode == 2) ? 42 : 11);
			}
			else if (token.Equals("!"))
			{
				result = 12;
			}
			else if (token.Equals("~"))
			{
				result = 13;
			}
			else if (token.Equals("**"))
			{
				result = 21;
			}
			else if (token.Equals("*"))
			{
				result = 31;
			}
			else if (token.Equals("/"))
			{
				result = 32;
			}
			else if (token.Equals("%"))
			{
				result = 33;
			}
			else if (token.Equals("\\"))
			{
				result = 34;
			}
			else if (token.Equals("+"))
			{
				result = 41;
			}
			else if (token.Equals("<"))
			{
				result = 51;
			}
			else if (token.Equals("<="))
			{
				result = 52;
			}
			else if (token.Equals(">="))
			{
				result = 53;
			}
			else if (token.Equals(">"))
			{
				result = 54;
			}
			else if (token.Equals("=="))
			{
				result = 61;
			}
			else if (token.Equals("!="))
			{
				result = 62;
			}
			else if (token.Equals("=~"))
			{
				result = 63;
			}
			else if (token.Equals("=#"))
			{
				result = 64;
			}
			else if (token.Equals("&"))
			{
				result = 71;
			}
			else if (token.Equals("^"))
			{
				result = 81;
			}
			else if (token.Equals("|"))
			{
				result = 91;
			}
			else if (token.Equals("&&"))
			{
				result = 101;
			}
			else
			{
				if (!token.Equals("||"))
				{
					throw new EvaluationException(-1, "Cannot parse operator: " + token + ".");
				}
				result = 111;
			}
			return result;
		}
		/// <summary>
		/// Maps a code back to its symbol for error messages; both 11 and 42 give a minus sign.
		/// </summary>
		private static string GetOperatorText(int code)
		{
			string result;
			switch (code)
			{
			case 1:
				result = "(";
				break;
			case 2:
				result = ")";
				break;
			case 11:
				result = "-";
				break;
			case 12:
				result = "!";
				break;
			case 13:
				result = "~";
				break;
			case 21:
				result = "**";
				break;
			case 31:
				result = "*";
				break;
			case 32:
				result = "/";
				break;
			case 33:
				result = "%";
				break;
			case 34:
				result = "\\";
				break;
			case 41:
				result = "+";
				break;
			case 42:
				result = "-";
				break;
			case 51:
				result = "<";
				break;
			case 52:
				result = "<=";
				break;
			case 53:
				result = ">=";
				break;
			case 54:
				result = ">";
				break;
			case 61:
				result = "==";
				break;
			case 62:
				result = "!=";
				break;
			case 63:
				result = "=~";
				break;
			case 64:
				result = "=#";
				break;
			case 71:
				result = "&";
				break;
			case 81:
				result = "^";
				break;
			case 91:
				result = "|";
				break;
			case 101:
				result = "&&";
				break;
			case 111:
				result = "||";
				break;
			default:
				throw new EvaluationException(-1, "Unknown operator index.");
			}
			return result;
		}
		private static void ApplyOperator(ValueStack operands, int code, int options)
		{
			// Codes 11 to 13 take one operand and every other code takes two; a missing operand
			// throws with the operator's symbol in the message.
			if (operands.N() < 1)
			{
				throw new EvaluationException(-1, "Missing operands for " + ExpressionNode.GetOperatorText(code) + ".");
			}
			ExpressionNode first = (ExpressionNode)operands.i();
			if (code == 11 || code == 12 || code == 13)
			{
				operands.i(new UnaryNode(code, first, options));
				return;
			}
			if (operands.N() < 1)
			{
				throw new EvaluationException(-1, "Missing operands for " + ExpressionNode.GetOperatorText(code) + ".");
			}
			ExpressionNode second = (ExpressionNode)operands.i();
			// The operand taken first is passed ahead of the one taken second.
			operands.i(new BinaryExpression(code, first, second, options));
		}
		public string EvaluateToString(string[] parameters)
		{
			object obj = Evaluate(parameters);
			// Nodes signal failure by returning "#Error!", as UnaryNode does, and that value is
			// turned into an exception here.
			if (obj.Equals("#Error!"))
			{
				throw new EvaluationException(Position(), "Unable to evaluate the expr. Index: " + Position() + ".");
			}
			string result;
			// In formatted mode, a non-numeric result is returned as its own text.
			if (IsFormatted() && !ExpressionNode.IsNumeric(obj))
			{
				result = obj.ToString();
			}
			else
			{
				double number = ExpressionNode.ToNumber(obj);
				// A numeric result under a comparison, logical or ! root prints "true" when above
				// 0 and "false" otherwise, so 1 gives true and 0 gives false.
				if (ExpressionNode.IsNumeric(obj) && (OperatorCode == 51 || OperatorCode == 52 || OperatorCode == 53 || OperatorCode == 54 || OperatorCode == 61 || OperatorCode == 62 || OperatorCode == 101 || OperatorCode == 111 || OperatorCode == 12 || OperatorCode == 63 || OperatorCode == 64))
				{
					result = ((number > 0.0) ? "true" : "false");
				}
				else
				{
					// Other numbers go through StringUtil.uM, including the NaN that ToNumber
					// gives for non-numeric results.
					result = StringUtil.uM(number);
				}
			}
			return result;
		}
		protected internal bool IsFormatted()
		{
			bool result = (Options & 1) == 1;
			return result;
		}
		protected internal bool IsQuoted()
		{
			bool result = (Options & 2) == 2;
			return result;
		}
		protected internal static bool IsNumeric(object value)
		{
			// Only boxed double and int count as numeric; other numeric types and numeric strings
			// do not.
			bool result = value is double || value is int;
			return result;
		}
		protected internal static double ToNumber(object value)
		{
			double result;
			if (value is double)
			{
				result = (double)value;
			}
			else if (value is int)
			{
				result = Convert.ToDouble(value);
			}
			else
			{
				result = double.NaN;
			}
			return result;
		}
	}
}
