/*
 * Parses one formula string into a tree of fjl nodes with an operator-precedence scan in the
 * shunting-yard style. The fGk tokenizer yields tokens, operands go on one stack, and operators,
 * opening markers, function names and separators go on another. Each operator is folded into a
 * node once a later token of lower precedence, or the end of input, arrives; a later token of
 * equal precedence also folds it. The state bitmask records what the previous token was, so that
 * misplaced operands, operators and commas are reported through fDt.W. Cell and range references
 * are read here in A1 or R1C1 form, depending on workbook.w.
 */
using System;
using System.Web;

namespace rxo220B
{
	internal class fGR
	{
		/// <summary>
		/// Stack of parsed fjl nodes. The top is the last element: it is read with v() and removed
		/// by index in Pop.
		/// </summary>
		private RoC operands;
		/// <summary>
		/// Stack of pending fjx operators, opening markers, fjG functions and separators, which are
		/// popped as fxj when arguments are counted. While an array constant is being read, it also
		/// holds that constant's raw values.
		/// </summary>
		private RoC operators;
		private fDj logger;
		/// <summary>
		/// Bit flags for the previous token. 1 means the start or an opening parenthesis, 2 means
		/// an operator that still needs an operand, and 4 means an operand. 8 is added inside a
		/// function's argument list, right after its parenthesis (9) or after a comma (10).
		/// </summary>
		private int state;
		private fGk tokenizer;
		private fbi workbook;

		public fGR(fbi workbook)
		{
			this.state = 0;
			this.workbook = workbook;
		}

		public void C()
		{
		}

		/// <summary>
		/// When the logger is set, it receives the start line of each formula and is passed to
		/// every error report.
		/// </summary>
		public void e(fDj logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// Returns the root node, null for a null or empty formula, or the result of fDt.W for the
		/// first error found. Relative A1 references are turned into offsets against row and
		/// column, and sheetIndex is used for workbook name lookups.
		/// </summary>
		public fjl e(int sheetIndex, int row, int column, string formula)
		{
			if (formula == null || formula.Length <= 0)
			{
				return null;
			}
			// Each call replaces the tokenizer and both stacks and resets state to 1, so nothing
			// carries over from an earlier formula on the same instance.
			this.tokenizer = new fGk(formula);
			string token = "";
			this.operands = new RoC();
			this.operators = new RoC();
			this.state = 1;
			fjx op = null;
			fwS error = null;
			fjl operand = null;
			// Strictness comes from the workbook: lenient is true when workbook.S is false, and it
			// is handed to every error report.
			bool lenient = !this.workbook.S;
			if (this.logger != null)
			{
				object[] parts = new object[7];
				parts[0] = "[";
				parts[1] = row;
				parts[2] = ", ";
				parts[3] = column;
				parts[4] = "], Start : ";
				parts[5] = formula;
				parts[6] = "\r\n";
				// The log line has the form "[row, column], Start : formula" and ends with CRLF.
				this.logger.JJs(string.Concat(parts));
			}
			// Each branch consumes one token and sets state for the next one; array constants and
			// function names read further tokens. The branch order matters: a token resolved by
			// the workbook's F lookup is taken before it is tried as a reference, and a function
			// name is tried only when nothing else matched.
			while ((token = this.tokenizer.t()) != null)
			{
				if (token.Equals("("))
				{
					// An opening parenthesis straight after an operand is rejected. Otherwise
					// fjx.W marks the start of the group for the matching ')'.
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					this.operators.Add(fjx.W);
					this.state = 1;
				}
				else if (token.ToUpper().Equals("TRUE") || token.ToUpper().Equals("FALSE"))
				{
					// Boolean literals are matched case-insensitively.
					fjf boolean = new fjf(token.ToUpper().Equals("TRUE"), this.workbook);
					this.operands.Add(boolean);
					this.state = 4;
				}
				else if (fDt.u(token))
				{
					// For a token that fDt.u accepts, the characters between the first and last
					// are kept and doubled quotes collapse to one, so the token "a""b" yields a"b.
					string text = RRR.D(token, 1, token.Length - 1).Replace("\"\"", "\"");
					fjE textOperand = new fjE(text, this.workbook);
					this.operands.Add(textOperand);
					this.state = 4;
				}
				else if (token.Equals(")"))
				{
					// Right after a comma in an argument list (state 10), the ')' closes an empty
					// last argument, so fjl.K is pushed as its placeholder, as in F(1,).
					if (this.HasState(8) && this.HasState(2))
					{
						this.operands.Add(fjl.K);
						this.state = 4;
					}
					if (this.HasState(2) && this.operators.Y() > 0 && !(this.operators.v() is fjG))
					{
						return fDt.W(lenient, fwu.M, "Unexpected closing parenthesis encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					// fjx.B is never pushed. It only folds the pending operators, inside the
					// group, whose precedence is at least B's, so the last argument ends up as one
					// node.
					this.PushOperator(fjx.B, true);
					// The count is 0 when ')' directly follows '(' (state 1 or 9, so F() has
					// none). Otherwise it is one plus each separator popped below; F(1,2,3) pops
					// two separators and gives 3.
					int argumentCount = this.HasState(1) ? 0 : 1;
					while (this.operators.Y() > 0 && this.operators.v() is fxj)
					{
						this.operators.j(this.operators.Y() - 1);
						argumentCount++;
					}
					fjl[] arguments = new fjl[0];
					if (argumentCount > 0)
					{
						arguments = new fjl[argumentCount];
						// Arguments are popped last-first and stored from the end, so they keep
						// their source order.
						for (int i = 0; i < argumentCount && this.operands.Y() > 0; i++)
						{
							arguments[argumentCount - i - 1] = (fjl)this.Pop(this.operands);
						}
					}
					// Several arguments with no function below them, as in (1,2), are an error.
					if (argumentCount > 1 && this.operators.Count > 0 && !(this.operators.v() is fjG))
					{
						return fDt.W(lenient, fwu.E, "Missing function name. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					if (this.operators.Count > 0 && this.operators.v() is fjG)
					{
						fjG function = (fjG)this.Pop(this.operators);
						// JaB and JaV bound the argument count. The function itself served as the
						// opening marker of its list, so there is no parenthesis marker left to
						// remove.
						if (arguments.Length > function.JaB())
						{
							return fDt.W(lenient, fwu.F, "Too much arguments. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						if (arguments.Length < function.JaV())
						{
							return fDt.W(lenient, fwu.v, "Missing arguments. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						fjb call = new fjb(function, arguments, this.workbook);
						this.operands.v(call);
					}
					else
					{
						// A plain group needs an fxa on top of the operator stack and at least one
						// argument. The fxa is removed and the single value is wrapped in fjk, so
						// (1+2) becomes fjk over the sum, while () is an error.
						bool isGroup = this.operators.Y() != 0 && (this.operators.Count <= 0 || this.operators.v() is fxa) && arguments.Length != 0;
						if (!isGroup)
						{
							return fDt.W(lenient, fwu.M, "Unexpected closing parentheses. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						this.operators.j(this.operators.Y() - 1);
						fjk group = new fjk(arguments[0], this.workbook);
						this.operands.v(group);
					}
					this.state = 4;
				}
				else if (token.Equals(","))
				{
					// An empty argument right after a function's '(' or after a comma gets the
					// fjl.K placeholder, as in the middle of F(1,,2).
					if (this.HasState(8) && (this.HasState(2) || this.HasState(1)))
					{
						this.operands.v(fjl.K);
						this.state = 4;
					}
					// A comma directly after an operator, as in F(1+,2), is an error.
					if (this.HasState(2))
					{
						return fDt.W(lenient, fwu.h, "Unexpected comma encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					// The comma first folds pending operators of at least its own precedence, so
					// the finished argument sits as one node before the separator is pushed. State
					// 10 then marks "after comma".
					this.PushOperator(fjx.G, true);
					this.state = 10;
				}
				else if (token.Equals("{"))
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					// Each item of an array constant is a value followed by ',', ';' or '}'. Raw
					// values are parked on the operators stack until the brace closes. rowCount
					// counts rows, columnCount is fixed by the first row, and itemCount counts
					// items in the current row.
					int rowCount = 0;
					int columnCount = 0;
					int itemCount = 0;
					while (true)
					{
						if ((token = this.tokenizer.t()) == null)
						{
							return fDt.W(lenient, fwu.d, "Missing closing bracket for array constant. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						// An item may start with a unary sign token. Only fxD.c negates, and only
						// a number; any other sign leaves the value as it was read.
						fjx sign = fDt.W(token, 1);
						if (sign != null && (token = this.tokenizer.t()) == null)
						{
							return fDt.W(lenient, fwu.d, "Missing closing bracket for array constant. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						fwS itemError;
						if (fDt.v(token))
						{
							double[] number = new double[1];
							fbE.G(token, number);
							this.operators.v(number[0]);
						}
						else if (fDt.u(token))
						{
							this.operators.v(RRR.D(token, 1, token.Length - 1).Replace("\"\"", "\""));
						}
						else if ((itemError = fwS.N(token)) != null)
						{
							this.operators.v(itemError);
						}
						else if (token.ToUpper().Equals("TRUE"))
						{
							this.operators.v(true);
						}
						else if (token.ToUpper().Equals("FALSE"))
						{
							this.operators.v(false);
						}
						else
						{
							return fDt.W(lenient, fwu.d, "Invalid token encountered in array constant. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						if ((object)sign == (object)fxD.c)
						{
							// Negating anything that is not a double, such as text or TRUE, makes
							// the item invalid.
							object value = this.Pop(this.operators);
							if (!(value is double))
							{
								return fDt.W(lenient, fwu.d, "Invalid token encountered in array constant. Offset: " + this.tokenizer.q(), formula, this.logger);
							}
							this.operators.v((double)value * -1d);
						}
						// A separator or '}' must follow each item; reaching the end of input here
						// is an error.
						if ((token = this.tokenizer.t()) == null)
						{
							return fDt.W(lenient, fwu.d, "Invalid token encountered in array constant. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						if (token.Equals(","))
						{
							itemCount++;
						}
						else if (token.Equals(";"))
						{
							// A ';' ends a row. The first row fixes the column count and each
							// later row must match it, so {1,2;3} fails at the '}' with 1 item
							// against 2.
							itemCount++;
							rowCount++;
							if (columnCount == 0)
							{
								columnCount = itemCount;
							}
							else if (itemCount != columnCount)
							{
								return fDt.W(lenient, fwu.L, "The number of items in the rows of the array constant are not consistent. Offset: " + this.tokenizer.q(), formula, this.logger);
							}
							itemCount = 0;
						}
						else if (token.Equals("}"))
						{
							rowCount++;
							itemCount++;
							if (columnCount == 0)
							{
								columnCount = itemCount;
							}
							else if (itemCount != columnCount)
							{
								return fDt.W(lenient, fwu.L, "The number of items in the rows of the array constant are not consistent. Offset: " + this.tokenizer.q(), formula, this.logger);
							}
							break;
						}
					}
					// Values come off the stack last-first, so filling from the bottom-right
					// restores their order. {1,2;3,4} gives 2 rows and 2 columns, and pops 4, 3,
					// 2, 1 into [1][1], [1][0], [0][1] and [0][0].
					object[][] values = new object[rowCount][];
					for (int r = rowCount - 1; r >= 0; r--)
					{
						values[r] = new object[columnCount];
						for (int col = columnCount - 1; col >= 0; col--)
						{
							values[r][col] = this.Pop(this.operators);
						}
					}
					this.operands.v(new fji(values, this.workbook));
					this.state = 4;
				}
				else if (fDt.v(token))
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					double[] number = new double[1];
					// fbE.G writes the parsed value into the one-element array.
					fbE.G(token, number);
					fjD numberOperand = new fjD(number[0], this.workbook);
					this.operands.v(numberOperand);
					this.state = 4;
				}
				else if ((error = fwS.N(token)) != null)
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					fjw errorOperand = new fjw(error, this.workbook);
					this.operands.v(errorOperand);
					this.state = 4;
				}
				else if (fDt.N(token) && (operand = this.workbook.F(token, sheetIndex)) != null)
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					this.operands.v(operand);
					this.state = 4;
				}
				else if (fDt.u(token))
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					string text = token.Replace("\"\"", "\"");
					fjE textOperand = new fjE(text, this.workbook);
					this.operands.v(textOperand);
					this.state = 4;
				}
				else if (!this.HasState(4) && (op = fDt.W(token, 1)) != null)
				{
					// A unary operator is recognized only where an operand is expected. It is
					// pushed without folding because it applies to the operand that follows, and
					// state 2 then demands that operand.
					this.PushOperator(op, false);
					this.state = 2;
				}
				else if ((op = fDt.W(token, 2)) != null)
				{
					if (!this.HasState(4))
					{
						return fDt.W(lenient, fwu.P, "Unexpected operator encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					// Operators of class 2 need a preceding operand and leave state at 4, so
					// another operator or the end may follow directly.
					this.PushOperator(op, true);
					this.state = 4;
				}
				else if ((op = fDt.W(token, 3)) != null)
				{
					if (!this.HasState(4))
					{
						return fDt.W(lenient, fwu.P, "Unexpected operator encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					// Operators of class 3 need operands on both sides. They first fold pending
					// operators of at least equal precedence, which makes chains of one precedence
					// group from the left, and then wait for the right operand.
					this.PushOperator(op, true);
					this.state = 2;
				}
				else if ((operand = this.A(token, sheetIndex, row, column)) != null)
				{
					if (this.HasState(4))
					{
						return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
					}
					this.operands.v(operand);
					this.state = 4;
				}
				else
				{
					// As a last resort, a function name counts only when it is directly followed
					// by '('. The function then stands in for the opening parenthesis, and state 9
					// starts its argument list.
					fjG function = this.workbook.v().D(token);
					op = function;
					if (function != null)
					{
						if (this.HasState(4))
						{
							return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
						}
						string next = this.tokenizer.t();
						if ("(".Equals(next))
						{
							this.operators.v(op);
							this.state = 9;
							continue;
						}
						this.tokenizer.k();
					}
					return fDt.W(lenient, fwu.P, "Unexpected token encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
				}
			}
			// A dangling final operator is an error. Everything is then folded, and exactly one
			// operand must remain, with no leftover operator such as an unclosed '(' or function.
			if (this.HasState(2))
			{
				return fDt.W(lenient, fwu.P, "Unexpected operator encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
			}
			this.ReduceOperators(0);
			if (this.operators.Count > 0)
			{
				return fDt.W(lenient, fwu.P, "Unexpected operator encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
			}
			if (this.operands.Count > 1)
			{
				return fDt.W(lenient, fwu.J, "Unexpected operand encountered. Offset: " + this.tokenizer.q(), formula, this.logger);
			}
			if (this.operands.Count > 0)
			{
				operand = (fjl)this.Pop(this.operands);
				return operand;
			}
			return fDt.W(lenient, fwu.K, "Unrecognized formula.", formula, this.logger);
		}

		/// <summary>
		/// Parses [sheet!][$]letters[$]digits into an fjC, or returns null when the text does not
		/// fit. A relative row is stored as an offset from the given row: B3 read at row 1 stores
		/// 3-1-1 = 1 as relative, while B$3 stores absolute row 2. With allowWhole, a missing row
		/// or column becomes fwn.hjy, as for the ends of A:A.
		/// </summary>
		private fjl ParseA1Reference(string reference, int row, int column, bool allowWhole)
		{
			if (reference.Length <= 0)
			{
				return null;
			}
			bool rowRelative = false;
			bool columnRelative = false;
			bool hasDollar = false;
			bool hasColumn = false;
			bool hasRow = false;
			string columnText = null;
			string rowText = null;
			int rowIndex = -1;
			int columnIndex = -1;
			int start = -1;
			int position = 0;
			string sheetName = null;
			// The text is split at the first '!'. The part before it is the sheet name, which is
			// looked up at the end.
			if ((position = reference.IndexOf('!')) > -1)
			{
				sheetName = RRR.D(reference, 0, position);
				reference = ((position + 1 < reference.Length) ? RRR.M(reference, position + 1) : "");
			}
			if (reference.Length <= 0)
			{
				return null;
			}
			position = 0;
			reference = reference.ToUpper();
			if (reference[0] == '$')
			{
				position++;
				hasDollar = true;
			}
			// The column is relative only when the letters start the string, meaning there is no
			// leading '$'. hasDollar is then cleared, so the next '$' can belong to the row.
			if (position < reference.Length && fDt.Y(reference[position]))
			{
				start = position;
				columnRelative = (position == 0);
				hasColumn = true;
				position++;
				while (position < reference.Length && fDt.Y(reference[position]))
				{
					position++;
				}
				columnText = RRR.D(reference, start, position);
				hasDollar = false;
			}
			// More than three column letters cannot form a reference.
			if (columnText != null && columnText.Length > 3)
			{
				return null;
			}
			if (position < reference.Length && reference[position] == '$')
			{
				// A second '$' with no letters in between, as in $$1, is rejected.
				if (hasDollar)
				{
					return null;
				}
				position++;
				hasDollar = true;
			}
			if (position < reference.Length && fDt.R(reference[position]))
			{
				start = position;
				position++;
				hasRow = true;
				rowRelative = !hasDollar;
				while (position < reference.Length && fDt.R(reference[position]))
				{
					position++;
				}
				rowText = RRR.D(reference, start, position);
			}
			// Any leftover character, as in A1B, rejects the text.
			if (position != reference.Length)
			{
				return null;
			}
			fwn rowRef = null;
			fwn columnRef = null;
			if (hasRow)
			{
				rowIndex = int.Parse(rowText) - 1;
				if (rowRelative)
				{
					rowIndex -= row;
				}
				rowRef = new fwn(rowIndex, rowRelative);
			}
			else
			{
				if (!allowWhole)
				{
					return null;
				}
				rowRef = fwn.hjy;
			}
			if (hasColumn)
			{
				columnIndex = fDt.h(columnText);
				if (columnRelative)
				{
					columnIndex -= column;
				}
				columnRef = new fwn(columnIndex, columnRelative);
			}
			else
			{
				if (!allowWhole)
				{
					return null;
				}
				columnRef = fwn.hjy;
			}
			int sheet = -1;
			if (sheetName != null)
			{
				// An empty sheet name (!A1) gives null. An unknown sheet gives an fjw operand with
				// fwS.o, so the token is still taken as an operand; a sheet of -1 means that no
				// sheet was named.
				if (sheetName.Length <= 0)
				{
					return null;
				}
				sheetName = fDt.S(sheetName);
				sheet = this.workbook.hnh.JJw(sheetName);
				if (sheet == -1)
				{
					return new fjw(fwS.o, this.workbook);
				}
			}
			return new fjC(rowRef, columnRef, sheet, this.workbook);
		}

		/// <summary>
		/// Parses [sheet!]R..C.. forms. A bracketed, optionally signed number is a relative offset
		/// kept as is, a bare number is a 1-based index stored minus one, and a bare R or C means
		/// offset 0. R[-2]C3 gives row offset -2 and absolute column 2, and RC is the current cell.
		/// A missing part is allowed only with allowWhole, and then becomes fwn.hjy.
		/// </summary>
		private fjl ParseR1C1Reference(string reference, bool allowWhole)
		{
			if (reference.Length <= 0)
			{
				return null;
			}
			bool rowRelative = false;
			bool columnRelative = false;
			bool hasColumn = false;
			bool hasRow = false;
			bool inBracket = false;
			string columnText = null;
			string rowText = null;
			int rowIndex = -1;
			int columnIndex = -1;
			int start = -1;
			int position = 0;
			string sheetName = null;
			if ((position = reference.IndexOf('!')) > -1)
			{
				sheetName = RRR.D(reference, 0, position);
				reference = ((position + 1 < reference.Length) ? RRR.M(reference, position + 1) : "");
			}
			if (reference.Length <= 0)
			{
				return null;
			}
			position = 0;
			reference = reference.ToUpper();
			if (reference[0] == 'R')
			{
				position++;
				hasRow = true;
				start = position;
				if (position < reference.Length && reference[position] == '[')
				{
					position++;
					start = position;
					rowRelative = true;
					inBracket = true;
					if (position < reference.Length && (reference[position] == '+' || reference[position] == '-'))
					{
						position++;
					}
				}
				if (position < reference.Length && fDt.R(reference[position]))
				{
					position++;
					while (position < reference.Length && fDt.R(reference[position]))
					{
						position++;
					}
				}
				rowText = RRR.D(reference, start, position);
				if (position < reference.Length && reference[position] == ']' && inBracket)
				{
					position++;
					inBracket = false;
				}
			}
			if (position < reference.Length && reference[position] == 'C')
			{
				position++;
				hasColumn = true;
				start = position;
				// A column '[' is taken only after any row bracket has been closed.
				if (position < reference.Length && reference[position] == '[' && !inBracket)
				{
					position++;
					start = position;
					inBracket = true;
					columnRelative = true;
					if (position < reference.Length && (reference[position] == '+' || reference[position] == '-'))
					{
						position++;
					}
				}
				if (position < reference.Length && fDt.R(reference[position]))
				{
					position++;
					while (position < reference.Length && fDt.R(reference[position]))
					{
						position++;
					}
				}
				columnText = RRR.D(reference, start, position);
				if (position < reference.Length && reference[position] == ']' && inBracket)
				{
					position++;
					inBracket = false;
				}
			}
			if (position != reference.Length)
			{
				return null;
			}
			fwn rowRef = null;
			fwn columnRef = null;
			if (hasRow)
			{
				// Empty text after a bare R means the current row, while R[] yields null.
				if (rowText.Equals(""))
				{
					if (!rowRelative)
					{
						rowRef = new fwn(0, true);
					}
					else
					{
						return null;
					}
				}
				else
				{
					// TryParse accepts a leading sign from inside the brackets, and rejects R[-]
					// or digits beyond the int range.
					if (!int.TryParse(rowText, out rowIndex))
					{
						return null;
					}
					if (!rowRelative)
					{
						rowIndex--;
					}
					rowRef = new fwn(rowIndex, rowRelative);
				}
			}
			else
			{
				if (allowWhole)
				{
					rowRef = fwn.hjy;
				}
				else
				{
					return null;
				}
			}
			if (hasColumn)
			{
				if (columnText.Equals(""))
				{
					if (!columnRelative)
					{
						columnRef = new fwn(0, true);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (!int.TryParse(columnText, out columnIndex))
					{
						return null;
					}
					if (!columnRelative)
					{
						columnIndex--;
					}
					columnRef = new fwn(columnIndex, columnRelative);
				}
			}
			else
			{
				if (allowWhole)
				{
					columnRef = fwn.hjy;
				}
				else
				{
					return null;
				}
			}
			int sheet = -1;
			if (sheetName != null)
			{
				if (sheetName.Length <= 0)
				{
					return null;
				}
				sheetName = fDt.S(sheetName);
				sheet = this.workbook.hnh.JJw(sheetName);
				if (sheet == -1)
				{
					return new fjw(fwS.o, this.workbook);
				}
			}
			return new fjC(rowRef, columnRef, sheet, this.workbook);
		}

		/// <summary>
		/// Turns a token into a reference operand, using R1C1 syntax when workbook.w is set and A1
		/// otherwise, and returns null when the token is not a reference. Without ':' only a full
		/// cell is accepted. With ':' each trimmed side may also be a whole row or column, or a
		/// name found by the workbook's F lookup, and the two sides become an fjq range.
		/// </summary>
		internal fjl A(string reference, int sheetIndex, int row, int column)
		{
			if (reference.Length <= 0)
			{
				return null;
			}
			int colon = reference.IndexOf(':');
			if (colon == -1)
			{
				return this.workbook.w ? this.ParseR1C1Reference(reference, false) : this.ParseA1Reference(reference, row, column, false);
			}
			string first = RRR.D(reference, 0, colon).Trim();
			string second = RRR.M(reference, colon + 1).Trim();
			if (first.Length <= 0 || second.Length <= 0)
			{
				return null;
			}
			fjl left = this.workbook.w ? this.ParseR1C1Reference(first, true) : this.ParseA1Reference(first, row, column, true);
			if (left == null && fDt.N(first))
			{
				left = this.workbook.F(first, sheetIndex);
			}
			fjl right = this.workbook.w ? this.ParseR1C1Reference(second, true) : this.ParseA1Reference(second, row, column, true);
			if (right == null && fDt.N(second))
			{
				right = this.workbook.F(second, sheetIndex);
			}
			if (left == null || right == null)
			{
				return null;
			}
			// An error operand from either side, the left one first, replaces the range.
			if (left is fjw)
			{
				return left;
			}
			if (right is fjw)
			{
				return right;
			}
			if (left is fjC && right is fjC)
			{
				fjC leftCell = (fjC)left;
				fjC rightCell = (fjC)right;
				// Cell ends naming two different sheets give fwS.j. One named side with one
				// unnamed side (-1) passes.
				if (leftCell.e() != -1 && rightCell.e() != -1 && leftCell.e() != rightCell.e())
				{
					return new fjw(fwS.j, this.workbook);
				}
				fwn leftRow = leftCell.C();
				fwn leftColumn = leftCell.l();
				fwn rightRow = rightCell.C();
				fwn rightColumn = rightCell.l();
				// fwn.A must accept both row parts and both column parts; otherwise the text is
				// not taken as a range.
				if (!fwn.A(leftRow, rightRow) || !fwn.A(leftColumn, rightColumn))
				{
					return null;
				}
			}
			return new fjq(left, right, this.workbook);
		}

		/// <summary>
		/// Tests state bits, so state 9 matches both mask 8 and mask 1.
		/// </summary>
		private bool HasState(int mask)
		{
			return (this.state & mask) != 0;
		}

		private void PushOperator(fjx op, bool reduce)
		{
			// When reduce is set, pending operators with precedence at least op's are folded
			// first. Unary operators skip this step.
			if (reduce)
			{
				this.ReduceOperators(op.Jaa());
			}
			if ((object)op != (object)fjx.B)
			{
				this.operators.v(op);
			}
		}

		/// <summary>
		/// Folds from the top while the top is an fjx with precedence at least the threshold. An
		/// fxD takes one operand into fjo, and an fxb takes two into fjR. Any other fjx on top
		/// stops the loop, which keeps folding inside the current group.
		/// </summary>
		private void ReduceOperators(int precedence)
		{
			while (this.operators.Count > 0 && this.operators.v() is fjx && ((fjx)this.operators.v()).Jaa() >= precedence)
			{
				if (this.operators.v() is fxD)
				{
					fxD unary = (fxD)this.Pop(this.operators);
					fjo unaryOperand = new fjo(unary, (fjl)this.Pop(this.operands), this.workbook);
					this.operands.v(unaryOperand);
				}
				else
				{
					if (!(this.operators.v() is fxb))
					{
						break;
					}
					fxb binary = (fxb)this.Pop(this.operators);
					// The right operand is on top, so it comes off first.
					fjl right = (fjl)this.Pop(this.operands);
					fjl left = (fjl)this.Pop(this.operands);
					fjR binaryOperand = new fjR(binary, left, right, this.workbook);
					this.operands.v(binaryOperand);
				}
			}
		}

		/// <summary>
		/// Returns null on an empty stack instead of failing.
		/// </summary>
		private object Pop(RoC stack)
		{
			object result = null;
			if (stack.Y() > 0)
			{
				result = stack.v();
				stack.j(stack.Y() - 1);
			}
			return result;
		}
	}
}
