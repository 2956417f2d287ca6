/*
 * Parses infix expressions into a tree of NumberNode, StringNode, UnaryNode and BinaryNode
 * objects, and renders an evaluated tree as text. Parse runs an operator-precedence loop over
 * tokens from XFv, keeping operand nodes in one Xmp and integer operator codes in another.
 * ApplyOperator replaces the top operands with a new node. The tens digit of an operator code sets
 * its precedence, and a lower code binds tighter. The root remembers the last operator applied, so
 * EvaluateToString can print comparison and logical results as true or false; every node carries
 * the same Options bits.
 */
using System;

namespace rjo150g
{
	internal abstract class ExpressionNode
	{
		protected internal ExpressionNode(int options)
		{
			this.Options = options;
		}

		public static ExpressionNode Parse(string expression)
		{
			return ExpressionNode.Parse(expression, 0);
		}

		public static ExpressionNode Parse(string expression, int options)
		{
			if (Xor.Xk(expression))
			{
				return null;
			}
			// Set by the closing-paren and final loops; the last operator applied there builds the
			// root, so this ends up as the root's operator.
			int lastOperator = -1;
			Xmp operands = new Xmp();
			Xmp operators = new Xmp();
			// The 100000 code sits under every real operator: the precedence loop never takes it
			// because it exceeds every limit, and the final loop stops when it reaches it.
			operators.n((object)100000);
			XFv tokenizer = new XFv(expression, options);
			// op starts at 100000, so a '-' as the first token is read as unary when
			// GetOperatorCode receives it as the previous operator.
			int op = 100000;
			int previousType = -1;
			try
			{
				string token;
				int top;
				while (!Xor.Xk(token = tokenizer.H()))
				{
					switch (tokenizer.a())
					{
					case 2:
						operands.n(new NumberNode(tokenizer.U(), token, options));
						break;
					case 3:
						operands.n(new StringNode(tokenizer.U(), token, options));
						break;
					case 1:
						op = ExpressionNode.GetOperatorCode(token, previousType, op);
						if (op > 10)
						{
							// limit is the start of the next tens band above op, so pending codes
							// from 11 to limit-1 bind at least as tightly and are applied first.
							// Example: '+' (41) gives limit 50, so a waiting 31 or 42 is applied
							// but a waiting 51 stays.
							int limit = (op / 10 + 1) * 10;
							// Prefix codes 11-13 give 20, which is cut to 10, so the loop below
							// applies nothing and the prefix operator waits for its operand.
							if (limit == 20)
							{
								limit = 10;
							}
							// The code that stopped the loop is put back below op.
							top = ExpressionNode.PopInt(operators);
							while (top < limit && top > 10)
							{
								ExpressionNode.ApplyOperator(operands, top, options);
								top = ExpressionNode.PopInt(operators);
							}
							operators.n((object)top);
							operators.n((object)op);
						}
						else if (op == 1)
						{
							operators.n((object)op);
						}
						else if (op == 2)
						{
							// A ')' applies codes down to the first one of 10 or less, the
							// matching '(' code 1; that code is taken and not put back.
							while ((top = ExpressionNode.PopInt(operators)) > 10)
							{
								lastOperator = top;
								ExpressionNode.ApplyOperator(operands, top, options);
							}
						}
						break;
					default:
						throw new XFi(tokenizer.U(), "Unknown token: " + token + ".");
					}
					previousType = tokenizer.a();
				}
				// Applies all remaining operators in order, down to the 100000 code.
				while ((op = ExpressionNode.PopInt(operators)) < 100000)
				{
					lastOperator = op;
					ExpressionNode.ApplyOperator(operands, op, options);
				}
			}
			catch (XFi ex)
			{
				// Errors raised with index -1 by GetOperatorCode or ApplyOperator get the
				// tokenizer's U() value through X before the rethrow; any other exception becomes
				// an XFi carrying that value.
				bool flag = ex.b() == -1;
				if (flag)
				{
					ex.X(tokenizer.U());
				}
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new XFi(tokenizer.U(), Xor.Ek(ex2));
			}
			// For example "1 2" reaches this check and throws, while "+" fails earlier in
			// ApplyOperator.
			if (operands.f() != 1)
			{
				throw new XFi(-1, "Invalid expression");
			}
			ExpressionNode node = (ExpressionNode)operands.U();
			node.LastOperator = lastOperator;
			return node;
		}

		public string EvaluateToString(string[] parameters)
		{
			object obj = this.Evaluate(parameters);
			// A "#Error!" marker from any subtree surfaces here as an XFi carrying the index of
			// the root's leftmost leaf.
			bool flag = obj.Equals("#Error!");
			if (flag)
			{
				throw new XFi(this.GetIndex(), "Unable to evaluate the expr. index: " + this.GetIndex() + ".");
			}
			flag = (this.IsStringMode() && !ExpressionNode.IsNumber(obj));
			string result;
			if (flag)
			{
				result = obj.ToString();
			}
			else
			{
				double num = ExpressionNode.ToDouble(obj);
				// Number results print as true or false when the root's operator is a comparison,
				// logical, match or '!' code: "1 < 2" prints true, while "1 + 2" prints Xor.XC's
				// text for 3.0.
				flag = (ExpressionNode.IsNumber(obj) && (this.LastOperator == 51 || this.LastOperator == 52 || this.LastOperator == 53 || this.LastOperator == 54 || this.LastOperator == 61 || this.LastOperator == 62 || this.LastOperator == 101 || this.LastOperator == 111 || this.LastOperator == 12 || this.LastOperator == 63 || this.LastOperator == 64));
				if (flag)
				{
					result = ((num > 0.0) ? "true" : "false");
				}
				else
				{
					result = Xor.XC(num);
				}
			}
			return result;
		}

		public abstract int GetIndex();

		protected internal abstract object Evaluate(string[] parameters);

		protected internal bool IsStringMode()
		{
			// Bit 1 of Options switches BinaryNode to string handling of non-numeric operands.
			bool result = (this.Options & 1) == 1;
			return result;
		}

		private static int PopInt(Xmp stack)
		{
			return (int)stack.U();
		}

		/// <summary>
		/// previousType is the token type code of the previous token, 2 being the type that builds
		/// a NumberNode; previousOperator is the code produced for the last operator token.
		/// </summary>
		private static int GetOperatorCode(string token, int previousType, int previousOperator)
		{
			if (token.Equals("("))
			{
				return 1;
			}
			if (token.Equals(")"))
			{
				return 2;
			}
			if (token.Equals("-"))
			{
				// A '-' is binary (42) after a number or right after ')', and unary (11)
				// otherwise, including after '(' or at the start.
				return (previousType == 2 || previousOperator == 2) ? 42 : 11;
			}
			if (token.Equals("!"))
			{
				return 12;
			}
			if (token.Equals("~"))
			{
				return 13;
			}
			if (token.Equals("**"))
			{
				return 21;
			}
			if (token.Equals("*"))
			{
				return 31;
			}
			if (token.Equals("/"))
			{
				return 32;
			}
			if (token.Equals("%"))
			{
				return 33;
			}
			if (token.Equals("\\"))
			{
				return 34;
			}
			if (token.Equals("+"))
			{
				return 41;
			}
			if (token.Equals("<"))
			{
				return 51;
			}
			if (token.Equals("<="))
			{
				return 52;
			}
			if (token.Equals(">="))
			{
				return 53;
			}
			if (token.Equals(">"))
			{
				return 54;
			}
			if (token.Equals("=="))
			{
				return 61;
			}
			if (token.Equals("!="))
			{
				return 62;
			}
			if (token.Equals("=~"))
			{
				return 63;
			}
			if (token.Equals("=#"))
			{
				return 64;
			}
			if (token.Equals("&"))
			{
				return 71;
			}
			if (token.Equals("^"))
			{
				return 81;
			}
			if (token.Equals("|"))
			{
				return 91;
			}
			if (token.Equals("&&"))
			{
				return 101;
			}
			if (token.Equals("||"))
			{
				return 111;
			}
			throw new XFi(-1, "Cannot parse operator: " + token + ".");
		}

		/// <summary>
		/// Used only to name an operator in the error messages of ApplyOperator.
		/// </summary>
		private static string GetOperatorText(int op)
		{
			int index = op;
			if (index <= 42)
			{
				if (index <= 13)
				{
					switch (index)
					{
					case 1:
						return "(";
					case 2:
						return ")";
					default:
						switch (index)
						{
						case 11:
							return "-";
						case 12:
							return "!";
						case 13:
							return "~";
						}
						break;
					}
				}
				else
				{
					switch (index)
					{
					case 21:
						return "**";
					case 31:
						return "*";
					case 32:
						return "/";
					case 33:
						return "%";
					case 34:
						return "\\";
					default:
						switch (index)
						{
						case 41:
							return "+";
						case 42:
							return "-";
						}
						break;
					}
				}
			}
			else
			{
				switch (index)
				{
				case 51:
					return "<";
				case 52:
					return "<=";
				case 53:
					return ">=";
				case 54:
					return ">";
				case 61:
					return "==";
				case 62:
					return "!=";
				case 63:
					return "=~";
				case 64:
					return "=#";
				default:
					switch (index)
					{
					case 71:
						return "&";
					case 81:
						return "^";
					case 91:
						return "|";
					case 101:
						return "&&";
					case 111:
						return "||";
					}
					break;
				}
			}
			throw new XFi(-1, "Unknown operator index.");
		}

		private static void ApplyOperator(Xmp operands, int op, int options)
		{
			bool flag = operands.f() < 1;
			if (flag)
			{
				throw new XFi(-1, "Missing operands for " + ExpressionNode.GetOperatorText(op) + ".");
			}
			ExpressionNode right = (ExpressionNode)operands.U();
			// Codes 11-13 are the prefix operators and take one node; every other code takes two,
			// and the node taken first becomes the right operand.
			flag = (op == 11 || op == 12 || op == 13);
			if (flag)
			{
				operands.n(new UnaryNode(op, right, options));
			}
			else
			{
				flag = (operands.f() < 1);
				if (flag)
				{
					throw new XFi(-1, "Missing operands for " + ExpressionNode.GetOperatorText(op) + ".");
				}
				ExpressionNode left = (ExpressionNode)operands.U();
				operands.n(new BinaryNode(op, right, left, options));
			}
		}

		protected internal static bool IsNumber(object value)
		{
			// Comparison results are boxed ints and arithmetic results are doubles, so both count
			// as numbers.
			bool result = value is double || value is int;
			return result;
		}

		protected internal static double ToDouble(object value)
		{
			// Any other value, such as a string, becomes NaN.
			bool flag = value is double;
			double result;
			if (flag)
			{
				result = (double)value;
			}
			else
			{
				flag = (value is int);
				if (flag)
				{
					result = Convert.ToDouble(value);
				}
				else
				{
					result = double.NaN;
				}
			}
			return result;
		}

		/// <summary>
		/// Set only on the root returned by Parse; it stays -1 when no operator was applied, as for
		/// "5".
		/// </summary>
		internal int LastOperator = -1;

		protected internal int Options = 0;
	}
}
