/*
 * Turns a formula string into a tree of eHy nodes in the manner of an operator-precedence parser.
 * Operand nodes go into one ePU, while operators, eHN functions, the eHd.k marker for '(' and
 * array-constant items go into another. A bit-flag state records what the last token was, which
 * decides what may follow and how ')' and ',' are read. Each call to d replaces the tokenizer,
 * collections and state fields, so calls on one instance must not overlap.
 */
namespace rxo200P
{
	/// <summary>
	/// Used to parse a full or partial excel formula.
	/// </summary>
	internal sealed class eBj
	{
		/// <summary>
		/// Each flag is its own bit, so states combine: StateStart | StateArgument after a
		/// function's '(' and StateOperator | StateArgument after a comma. IsState is true when any
		/// one of the given bits is set.
		/// </summary>
		private const int StateStart = 1;
		private const int StateOperator = 2;
		private const int StateOperand = 4;
		private const int StateArgument = 8;

		//contains operands.
		private ePU operands;
		//contains stuff like +,-,*,&,(,)...
		private ePU operators;

		// optional trace output
		private eiP trace;

		private int state;

		private eBq tokenizer;
		private eWA workbook;

		public void t(eiP traceOutput)
		{
			this.trace = traceOutput;
		}

		public eBj(eWA workbook)
		{
			state = 0;
			this.workbook = workbook;
		}

		/// <summary>
		/// Parses a formula.
		/// </summary>
		/// <param name="sheet">The sheet that names in the formula are resolved against</param>
		/// <param name="row">The row (zero based) that this formula should be calculated against</param>
		/// <param name="col">The col (zero based) that this formula should be calculated against</param>
		/// <param name="formula">The formula to be parsed.</param>
		/// <returns></returns>
		public eHy d(int sheet, int row, int col, string formula)
		{
			if (formula == null || formula.Length == 0)
				return null;

			this.tokenizer = new eBq(formula);

			string token;

			operands = new ePU();
			operators = new ePU();

			state = StateStart;

			eHd op = null;
			eiW error = null;
			eHy node = null;
			bool strict = !workbook.P;

			if (trace != null)
				trace.TO("[" + row + ", " + col + "], Start : " + formula + "\r\n");

			while ((token = tokenizer.W()) != null)
			{
				if (token.Equals("("))
				{
					// A '(' straight after an operand, as in "1(", is rejected. Otherwise the
					// eHd.k marker is pushed and the state is reset, so the next token is read as
					// the start of an expression.
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					operators.Add(eHd.k);
					state = StateStart;
				}
				else if (token.ToUpper().Equals("TRUE") || token.ToUpper().Equals("FALSE"))
				{
					eHB boolNode = new eHB(token.ToUpper().Equals("TRUE"), workbook);
					operands.Add(boolNode);
					state = StateOperand;
				}
				else if (eiH.V(token))
				{
					// Doubled quote marks inside the text collapse to one, so a""b becomes a"b.
					string text = eAg.Y(token, 1, token.Length - 1).Replace("\"\"", "\"");
					eHR textNode = new eHR(text, workbook);
					operands.Add(textNode);
					state = StateOperand;
				}
				else if (token.Equals(")"))
				{
					// Both bits are set only right after a comma, so "F(1,)" gets the eHy.L value
					// as an empty last argument.
					if (IsState(StateArgument) && IsState(StateOperator))
					{
						operands.Add(eHy.L);
						state = StateOperand;
					}

					if (IsState(StateOperator) && operators.I() > 0 && !(operators.n() is eHN))
						return eiH.d(strict, eii.r, "Unexpected closing parenthesis encountered. Offset: " + tokenizer.t(), formula, trace);

					PushOperator(eHd.S, true);

					// There are no arguments when ')' directly follows '(' (state StateStart),
					// otherwise one. Each ejg item removed while it is what n() yields adds one
					// more.
					int count = IsState(StateStart) ? 0 : 1;

					while (operators.I() > 0 && operators.n() is ejg)
					{
						operators.A(operators.I() - 1);
						count++;
					}

					eHy[] args = new eHy[0];
					if (count > 0)
					{
						args = new eHy[count];
						// Args are filled from the end backwards, so the operand popped first
						// becomes the last argument and source order is kept. If the operands run
						// out, the leading slots stay null.
						for (int i = 0; operands.I() > 0 && i < count; i++)
							args[count - i - 1] = (eHy)Pop(operands);
					}

					// Several arguments are accepted only for a function call, so a group whose
					// preceding item is not an eHN is rejected.
					if (count > 1 && operators.Count > 0 && !(operators.n() is eHN))
						return eiH.d(strict, eii.a, "Missing function name. Offset: " + tokenizer.t(), formula, trace);

					if (operators.Count > 0 && operators.n() is eHN)
					{
						eHN function = (eHN)Pop(operators);
						// An argument count above xz() or below Sf() is rejected before the eHP
						// node is built.
						if (args.Length > function.xz())
							return eiH.d(strict, eii.s, "Too much arguments. Offset: " + tokenizer.t(), formula, trace);
						if (args.Length < function.Sf())
							return eiH.d(strict, eii.Q, "Missing arguments. Offset: " + tokenizer.t(), formula, trace);

						eHP call = new eHP(function, args, workbook);
						operands.J(call);
					}
					else
					{
						// A plain parenthesised group needs an eBk item and at least one argument.
						// That item is removed, and only args[0] is kept, wrapped in an eHq.
						if (!(operators.I() != 0 && (operators.Count <= 0 || operators.n() is eBk) && args.Length != 0))
							return eiH.d(strict, eii.r, "Unexpected closing parentheses. Offset: " + tokenizer.t(), formula, trace);

						operators.A(operators.I() - 1);
						operands.J(new eHq(args[0], workbook));
					}

					state = StateOperand;
				}
				else if (token.Equals(","))
				{
					// A comma right after a function's '(' or after another comma, as in "F(,1)"
					// or "F(1,,2)", first adds the eHy.L value as an empty argument.
					if (IsState(StateArgument) && (IsState(StateOperator) || IsState(StateStart)))
					{
						operands.J(eHy.L);
						state = StateOperand;
					}

					// Otherwise, a comma that follows an operator token is rejected.
					if (IsState(StateOperator))
						return eiH.d(strict, eii.t, "Unexpected comma encountered. Offset: " + tokenizer.t(), formula, trace);

					PushOperator(eHd.R, true);
					state = StateOperator | StateArgument;
				}
				else if (token.Equals("{"))
				{
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					#region Array Constants
					// Items are held on the operator collection while the constant is scanned.
					// itemsPerRow stays 0 until the first row ends, and that row's count then
					// fixes the width every later row must match.
					int rows = 0;
					int itemsPerRow = 0;
					int currentItems = 0;
					while (true)
					{
						if ((token = tokenizer.W()) == null)
							return eiH.d(strict, eii.B, "Missing closing bracket for array constant. Offset: " + tokenizer.t(), formula, trace);

						// A sign token is consumed here. Only the ejT.Y result changes the item;
						// any other non-null result is dropped.
						eHd sign = eiH.Y(token, 1);
						if (sign != null)
						{
							// should be a number
							if ((token = tokenizer.W()) == null)
								return eiH.d(strict, eii.B, "Missing closing bracket for array constant. Offset: " + tokenizer.t(), formula, trace);
						}

						if (eiH.A(token))
						{
							double[] value = new double[1];
							eWX.e(token, value);
							operators.J(value[0]);
						}
						else if (eiH.V(token))
							operators.J(eAg.Y(token, 1, token.Length - 1).Replace("\"\"", "\""));
						else if ((error = eiW.F(token)) != null)
							operators.J(error);
						else if (token.ToUpper().Equals("TRUE"))
							operators.J(true);
						else if (token.ToUpper().Equals("FALSE"))
							operators.J(false);
						else
							return eiH.d(strict, eii.B, "Invalid token encountered in array constant. Offset: " + tokenizer.t(), formula, trace);

						if (object.ReferenceEquals(sign, ejT.Y))
						{
							// support for negative values
							object item = Pop(operators);
							if (!(item is double))
								return eiH.d(strict, eii.B, "Invalid token encountered in array constant. Offset: " + tokenizer.t(), formula, trace);

							operators.J((double)item * -1d);
						}

						// Only ',', ';' and '}' change the counts. For {1,2;3,4}, the ';' leaves
						// rows at 1 and itemsPerRow at 2, and '}' brings rows to 2 with a matching
						// count of 2.
						if ((token = tokenizer.W()) == null)
							return eiH.d(strict, eii.B, "Invalid token encountered in array constant. Offset: " + tokenizer.t(), formula, trace);
						else if (token.Equals(","))
						{
							currentItems++;
						}
						else if (token.Equals(";"))
						{
							currentItems++;
							rows++;

							if (itemsPerRow == 0)
								itemsPerRow = currentItems;
							else if (currentItems != itemsPerRow)
								return eiH.d(strict, eii.e, "The number of items in the rows of the array constant are not consistent. Offset: " + tokenizer.t(), formula, trace);
							currentItems = 0;
						}
						else if (token.Equals("}"))
						{
							rows++;
							currentItems++;

							if (itemsPerRow == 0)
								itemsPerRow = currentItems;
							else if (currentItems != itemsPerRow)
								return eiH.d(strict, eii.e, "The number of items in the rows of the array constant are not consistent. Offset: " + tokenizer.t(), formula, trace);

							break;
						}
					}

					object[][] values = new object[rows][];
					// Items come back last first, so filling from the bottom-right restores source
					// order: {1,2;3,4} becomes rows [1,2] and [3,4].
					for (int curRow = rows - 1; curRow >= 0; curRow--)
					{
						values[curRow] = new object[itemsPerRow];
						for (int curCol = itemsPerRow - 1; curCol >= 0; curCol--)
							values[curRow][curCol] = Pop(operators);
					}
					operands.J(new eHU(values, workbook));
					#endregion Array Constants

					state = StateOperand;
				}
				else if (eiH.A(token))
				{
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					double[] value = new double[1];
					eWX.e(token, value);

					operands.J(new eHT(value[0], workbook));
					state = StateOperand;
				}
				else if ((error = eiW.F(token)) != null)
				{
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					operands.J(new eHM(error, workbook));
					state = StateOperand;
				}
				else if (eiH.Z(token) && (node = workbook.s(token, sheet)) != null)
				{
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					operands.J(node);
					state = StateOperand;
				}
				else if (!IsState(StateOperand) && (op = eiH.Y(token, 1)) != null)
				{
					// Category 1 is tried only when no operand came just before, and it is pushed
					// without folding, so several can stack up before their operand arrives.
					PushOperator(op, false);
					state = StateOperator;
				}
				else if ((op = eiH.Y(token, 2)) != null)
				{
					if (!IsState(StateOperand))
						return eiH.d(strict, eii.w, "Unexpected operator encountered. Offset: " + tokenizer.t(), formula, trace);

					// Category 2 needs an operand before it and leaves the state at StateOperand,
					// so the next token is read as coming after an operand.
					PushOperator(op, true);
					state = StateOperand;
				}
				else if ((op = eiH.Y(token, 3)) != null)
				{
					if (!IsState(StateOperand))
						return eiH.d(strict, eii.w, "Unexpected operator encountered. Offset: " + tokenizer.t(), formula, trace);

					// Because folding happens first, for two operators with equal xS(), "x a y b
					// z" groups "x a y" before b is pushed, giving left-to-right order.
					PushOperator(op, true);
					state = StateOperator;
				}
				else if ((node = this.B(token, sheet, row, col)) != null)
				{
					if (IsState(StateOperand))
						return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

					operands.J(node);
					state = StateOperand;
				}
				else
				{
					// A function followed by "(" is pushed with state StateStart | StateArgument.
					// Without the "(", tokenizer.s() is called and the parse still ends in the
					// unexpected-token error below.
					eHN function = workbook.W().r(token);
					if (function != null)
					{
						if (IsState(StateOperand))
							return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

						string next = tokenizer.W();
						if ("(".Equals(next))
						{
							operators.J(function);
							state = StateStart | StateArgument;
							continue;
						}

						tokenizer.s();
						state = StateOperand;
					}

					return eiH.d(strict, eii.w, "Unexpected token encountered. Offset: " + tokenizer.t(), formula, trace);
				}
			} // end while

			if (IsState(StateOperator))
				return eiH.d(strict, eii.w, "Unexpected operator encountered. Offset: " + tokenizer.t(), formula, trace);

			// Zero folds every waiting eHd whose xS() is not negative; whatever Reduce cannot fold
			// stays and is rejected below.
			Reduce(0);

			if (operators.Count > 0)
				return eiH.d(strict, eii.w, "Unexpected operator encountered. Offset: " + tokenizer.t(), formula, trace);

			// Exactly one operand must remain as the root. Two or more means operands were never
			// joined, and none leads to the unrecognized-formula error.
			if (operands.Count > 1)
				return eiH.d(strict, eii.Y, "Unexpected operand encountered. Offset: " + tokenizer.t(), formula, trace);

			if (operands.Count > 0)
			{
				node = (eHy)Pop(operands);  // the root operation
				return node;
			}

			return eiH.d(strict, eii.m, "Unrecognized formula.", formula, trace);
		}

		/// <summary>
		/// Reads [sheet!][$]column[$]row and returns null for anything else, so the caller can try
		/// other readings. With allowWhole, a missing row or column part becomes eiF.Q, as range
		/// ends such as "A" in "A:C" need.
		/// </summary>
		private eHy ParseA1Reference(string text, int rowOffset, int colOffset, bool allowWhole)
		{
			if (text.Length == 0)
				return null;

			bool rowRelative = false, colRelative = false, absolute = false, hasColumn = false, hasRow = false;

			string columnText = null, rowText = null;
			int rowIndex = -1, colIndex = -1, start = -1;
			int pos = 0;

			string sheetName = null;
			// Text before the first '!' is the sheet name; an empty remainder, as in "Sheet1!",
			// returns null.
			if ((pos = text.IndexOf('!')) > -1)
			{
				sheetName = eAg.Y(text, 0, pos);
				text = pos + 1 < text.Length ? eAg.lT(text, pos + 1) : "";
			}

			if (text.Length == 0)
				return null;

			pos = 0;
			text = text.ToUpper();
			// A leading '$' stays in force only when no column characters follow; after a column
			// it is cleared and has instead made colRelative false. So "$B3" has an absolute
			// column and a relative row, "B$3" the opposite, "$B$3" both absolute. A second '$'
			// while the first is still set returns null.
			if (text[0] == '$')
			{
				pos++;
				absolute = true;
			}

			if (pos < text.Length && eiH.B(text[pos]))
			{
				start = pos;
				colRelative = (pos == 0);
				hasColumn = true;
				pos++;
				while (pos < text.Length && eiH.B(text[pos]))
					pos++;
				columnText = eAg.Y(text, start, pos);
				absolute = false;
			}
			if (columnText != null && columnText.Length > 3)
				return null;

			if (pos < text.Length && text[pos] == '$')
			{
				if (absolute)
					return null;

				pos++;
				absolute = true;
			}
			if (pos < text.Length && eiH.c(text[pos]))
			{
				start = pos;
				pos++;
				hasRow = true;
				rowRelative = !absolute;
				while (pos < text.Length && eiH.c(text[pos]))
					pos++;
				rowText = eAg.Y(text, start, pos);
			}

			if (pos != text.Length)
				return null;

			eiF rowRef = null, colRef = null;

			if (hasRow)
			{
				// The row is made zero-based, and a relative row is stored as an offset from
				// rowOffset: "B5" on row index 2 gives 4 - 2 = 2. A digit run beyond int range
				// makes int.Parse throw OverflowException.
				rowIndex = int.Parse(rowText) - 1;
				if (rowRelative)
					rowIndex -= rowOffset;

				rowRef = new eiF(rowIndex, rowRelative);
			}
			else if (allowWhole)
				rowRef = eiF.Q;
			else
				return null;

			if (hasColumn)
			{
				// A relative column has colOffset subtracted from the eiH.cd value in the same
				// way.
				colIndex = eiH.cd(columnText);
				if (colRelative)
					colIndex -= colOffset;

				colRef = new eiF(colIndex, colRelative);
			}
			else if (allowWhole)
				colRef = eiF.Q;
			else
				return null;

			int sheetIndex = -1;
			if (sheetName != null)
			{
				// An empty name, as in "!A1", returns null. A name workbook.m.xf cannot find gives
				// an eHM holding eiW.edb instead of null, so the text is not tried as anything
				// else.
				if (sheetName.Length == 0)
					return null;

				sheetName = eiH.I(sheetName);
				sheetIndex = workbook.m.xf(sheetName);
				if (sheetIndex == -1)
					return new eHM(eiW.edb, workbook);
			}

			return new eHA(rowRef, colRef, sheetIndex, workbook);
		}

		/// <summary>
		/// Reads [sheet!]R…C…. A bare number is one-based and made zero-based, a bracketed signed
		/// number is a relative offset kept as written, and "R2C[-3]" gives absolute row 1 and
		/// relative column -3. No offsets are applied here, since bracketed values are already
		/// relative.
		/// </summary>
		private eHy ParseR1C1Reference(string text, bool allowWhole)
		{
			if (text.Length == 0)
				return null;

			bool rowRelative = false, colRelative = false, hasColumn = false, hasRow = false, inBracket = false;

			string columnText = null, rowText = null;

			int rowIndex = -1, colIndex = -1, start = -1;
			int pos = 0;

			string sheetName = null;
			if ((pos = text.IndexOf('!')) > -1)
			{
				sheetName = eAg.Y(text, 0, pos);
				text = pos + 1 < text.Length ? eAg.lT(text, pos + 1) : "";
			}

			if (text.Length == 0)
				return null;

			pos = 0;
			text = text.ToUpper();
			if (text[0] == 'R')
			{
				pos++;
				hasRow = true;
				start = pos;
				if (pos < text.Length && text[pos] == '[')
				{
					pos++;
					start = pos;
					rowRelative = true;
					inBracket = true;
					if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
						pos++;
				}
				if (pos < text.Length && eiH.c(text[pos]))
				{
					pos++;
					while (pos < text.Length && eiH.c(text[pos]))
						pos++;
				}

				rowText = eAg.Y(text, start, pos);
				if (pos < text.Length && text[pos] == ']' && inBracket)
				{
					pos++;
					inBracket = false;
				}
			}
			if (pos < text.Length && text[pos] == 'C')
			{
				pos++;
				hasColumn = true;
				start = pos;
				if (pos < text.Length && text[pos] == '[' && !inBracket)
				{
					pos++;
					start = pos;
					inBracket = true;
					colRelative = true;
					if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
						pos++;
				}
				if (pos < text.Length && eiH.c(text[pos]))
				{
					pos++;
					while (pos < text.Length && eiH.c(text[pos]))
						pos++;
				}

				columnText = eAg.Y(text, start, pos);
				if (pos < text.Length && text[pos] == ']' && inBracket)
				{
					pos++;
					inBracket = false;
				}
			}

			if (pos != text.Length)
				return null;

			eiF rowRef = null, colRef = null;
			if (hasRow)
			{
				// "R[]" leaves empty relative text and returns null, while a bare "R" becomes new
				// eiF(0, true).
				if (!rowText.Equals(""))
				{
					if (!int.TryParse(rowText, out rowIndex))
						return null;
					if (!rowRelative)
						rowIndex--;
					rowRef = new eiF(rowIndex, rowRelative);
				}
				else if (!rowRelative)
					rowRef = new eiF(0, true);
				else
					return null;
			}
			else if (allowWhole)
				rowRef = eiF.Q;
			else
				return null;

			if (hasColumn)
			{
				if (!columnText.Equals(""))
				{
					if (!int.TryParse(columnText, out colIndex))
						return null;
					if (!colRelative)
						colIndex--;
					colRef = new eiF(colIndex, colRelative);
				}
				else if (!colRelative)
					colRef = new eiF(0, true);
				else
					return null;
			}
			else if (allowWhole)
				colRef = eiF.Q;
			else
				return null;

			int sheetIndex = -1;
			if (sheetName != null)
			{
				if (sheetName.Length == 0)
					return null;

				sheetName = eiH.I(sheetName);
				sheetIndex = workbook.m.xf(sheetName);
				if (sheetIndex == -1)
					return new eHM(eiW.edb, workbook);
			}

			return new eHA(rowRef, colRef, sheetIndex, workbook);
		}

		/// <summary>
		/// Without a colon, one reference is parsed, R1C1 or A1 according to workbook.eho, and
		/// whole rows and columns are not allowed. With a colon, each trimmed half may be a whole
		/// row or column, or a name from workbook.s when eiH.Z accepts it. So "A:C", "3:5" and "A1
		/// : B2" are all read.
		/// </summary>
		internal eHy B(string text, int sheet, int row, int col)
		{
			if (text.Length == 0)
				return null;

			int colon = -1;
			if ((colon = text.IndexOf(':')) == -1)
				return workbook.eho ? ParseR1C1Reference(text, false) : this.ParseA1Reference(text, row, col, false);

			string first = eAg.Y(text, 0, colon).Trim();
			string second = eAg.lT(text, colon + 1).Trim();

			if (!(first.Length > 0 && second.Length > 0))
				return null;

			eHy from = workbook.eho ? this.ParseR1C1Reference(first, true) : this.ParseA1Reference(first, row, col, true);
			if (from == null && eiH.Z(first))
				from = workbook.s(first, sheet);

			eHy to = workbook.eho ? this.ParseR1C1Reference(second, true) : this.ParseA1Reference(second, row, col, true);
			if (to == null && eiH.Z(second))
				to = workbook.s(second, sheet);

			if (from == null || to == null)
				return null;

			if (from is eHM)
				return from;

			if (to is eHM)
				return to;

			if (from is eHA && to is eHA)
			{
				eHA fromRef, toRef;

				fromRef = (eHA)from;
				toRef = (eHA)to;

				// Two eHA ends whose t() values are both not -1 and differ give an eHM with eiW.b.
				// Then eiF.c must hold for both rows and columns, or null is returned.
				if (fromRef.t() != -1 && toRef.t() != -1 && fromRef.t() != toRef.t())
					return new eHM(eiW.b, workbook);

				eiF fromRow, fromCol, toRow, toCol;
				fromRow = fromRef.W();
				fromCol = fromRef.g();
				toRow = toRef.W();
				toCol = toRef.g();

				if (!(eiF.c(fromRow, toRow) && eiF.c(fromCol, toCol)))
					return null;
			}

			return new eHX(from, to, workbook);
		}

		private bool IsState(int flags)
		{
			bool result = (state & flags) != 0;
			return result;
		}

		private void PushOperator(eHd op, bool reduce)
		{
			// With reduce set, pending operators are folded before op is stored. eHd.S is never
			// stored, so passing it only folds.
			if (reduce)
				Reduce(op.xS());
			if (!object.ReferenceEquals(op, eHd.S))
				operators.J(op);
		}

		private void Reduce(int precedence)
		{
			// Stops at the first item that is not an eHd, has xS() below precedence, or is neither
			// ejT nor ejP. An ejP pops its right operand before its left, so eHj keeps source
			// order.
			while (operators.Count > 0 && operators.n() is eHd && ((eHd)operators.n()).xS() >= precedence)
			{
				if (operators.n() is ejT)
				{
					ejT unary = (ejT)Pop(operators);
					eHV unaryNode = new eHV(unary, (eHy)Pop(operands), workbook);
					operands.J(unaryNode);
				}
				else if (operators.n() is ejP)
				{
					ejP binary = (ejP)Pop(operators);
					eHy right = (eHy)Pop(operands);
					eHy left = (eHy)Pop(operands);
					eHj binaryNode = new eHj(binary, left, right, workbook);
					operands.J(binaryNode);
				}
				else
					break;
			}
		}

		private object Pop(ePU stack)
		{
			object item = null;
			if (stack.I() > 0)
			{
				item = stack.n();
				stack.A(stack.I() - 1);
			}
			return item;
		}
	}
}
