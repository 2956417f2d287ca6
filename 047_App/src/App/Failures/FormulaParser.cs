/*
 * Turns formula text into an ExpressionNode tree with a two-stack operator-precedence parser.
 * Parse reads tokens from a FormulaTokenizer and pushes operand nodes onto operands. It pushes
 * operator descriptors, parenthesis markers, functions and array items onto operators, and folds
 * them into unary and binary nodes through PushOperator and ReduceOperators. A state bitmask
 * records what the previous token allows next. ResolveRange parses references in R1C1 style while
 * the engine is evaluating and in A1 style otherwise, and joins the two sides of a colon into a
 * RangeReference.
 */
using System;

namespace App.Failures
{
   internal class FormulaParser
   {
      /// <summary>
      /// These stacks and state are instance fields that each Parse call replaces, so two Parse
      /// calls running at once on one parser would overwrite each other.
      /// </summary>
      private ObjectList operands;
      /// <summary>
      /// Holds FunctionDescriptor entries, parenthesis markers and BuiltInFunction entries. While
      /// an array constant is read, it also holds that constant's raw item values.
      /// </summary>
      private ObjectList operators;

      private FormulaSource output;
      /// <summary>
      /// Bits: 1 at the start of an expression, 2 after an operator that needs an operand, 4 after
      /// an operand. Bit 8 marks an argument slot: 9 is set right after a function's "(" and 10
      /// right after a comma.
      /// </summary>
      private int state = 0;
      private FormulaTokenizer tokenizer;
      public void Reset()
      {
      }
      public void SetOutput(FormulaSource source)
      {
         output = source;
      }
      /// <summary>
      /// Supplies StrictErrors, name lookup, the built-in function table, the host sheet lookup and
      /// the IsEvaluating switch between reference styles.
      /// </summary>
      private FormulaEngine engine;
      
      public FormulaParser(FormulaEngine owner)
      {
         engine = owner;
      }

      /// <summary>
      /// sheet is used for name and function lookup, and row and column are the origin that
      /// relative A1 references are measured from. Every error path returns what ValueFormatter.F
      /// builds from softErrors, an ErrorCode, a message ending in the tokenizer offset, the
      /// formula and output.
      /// </summary>
      public ExpressionNode Parse(int sheet, int row, int column, string formula)
      {
         bool hasFormula = formula != null && formula.Length > 0;
         if (hasFormula)
         {
            // A fresh tokenizer and fresh stacks are made for each call, and state 1 marks the
            // start of an expression.
            tokenizer = new FormulaTokenizer(formula);

            string token = "";
            operands = new ObjectList();
            operators = new ObjectList();
            state = 1;
            FunctionDescriptor op = null;
            Sentinel error = null;
            ExpressionNode node = null;
            // With StrictErrors off, softErrors is true, and it is forwarded to every error
            // result.
            bool softErrors = !engine.StrictErrors;

            // When an output is set, a start line containing the origin and the formula goes to
            // output.HHA before any token is read.
            if (output != null)
            {
               output.HHA(new System.Text.StringBuilder().Append("[").Append(row).Append(", ").Append(column).Append("], Start : ").Append(formula).Append("\r\n").ToString());
            }

            while ((token = tokenizer.ReadToken()) != null)
            {
               // A "(" right after an operand (bit 4) is an error. Otherwise
               // FunctionDescriptor.Generic goes onto operators as a grouping marker, and the
               // state returns to expression start.
               if (token.Equals("("))
               {
                  if (HasState(4))
                  {
                     return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                  }
                  operators.Add(FunctionDescriptor.Generic);
                  state = 1;
               }
               else
               {
                  // TRUE and FALSE match in any case and become BooleanNode operands.
                  if (token.ToUpper().Equals("TRUE") || token.ToUpper().Equals("FALSE"))
                  {
                     BooleanNode booleanNode = new BooleanNode(token.ToUpper().Equals("TRUE"), engine);
                     operands.Add(booleanNode);
                     state = 4;
                  }
                  else
                  {
                     if (ValueFormatter.Y(token))
                     {
                        // The token is cut with PathUtil.N from 1 to Length - 1, and each doubled
                        // quote "" becomes a single quote before the text is wrapped in a
                        // TextLiteral.
                        string text = PathUtil.N(token, 1, token.Length - 1).Replace("\"\"", "\"");
                        TextLiteral textLiteral = new TextLiteral(text, engine);
                        operands.Add(textLiteral);
                        state = 4;
                     }
                     else
                     {
                        if (token.Equals(")"))
                        {
                           // Only state 10 has both bits 8 and 2, so a ")" straight after a comma,
                           // as in F(1,), fills the empty last argument with
                           // ExpressionNode.PendingArgument.
                           if (HasState(8) && HasState(2))
                           {
                              operands.Add(ExpressionNode.PendingArgument);
                              state = 4;
                           }
                           // After an operator that needs an operand, ")" is accepted only when
                           // operators.h() is a BuiltInFunction.
                           if (HasState(2) && operators.O() > 0 && !(operators.h() is BuiltInFunction))
                           {
                              return ValueFormatter.F(softErrors, ErrorCode.M, new System.Text.StringBuilder().Append("Unexpected closing parenthesis encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                           }
                           // Folds pending operators down to the category code of
                           // FunctionDescriptor.Reference. PushOperator never stores Reference, so
                           // this step only reduces.
                           PushOperator(FunctionDescriptor.Reference, reduce: true);
                           // The count starts at 1 when something was read since the opening
                           // parenthesis (bit 1 clear), and at 0 for an empty list such as F().
                           // Each ParenthesisKind entry that operators.h() yields is discarded and
                           // adds one more argument.
                           int argCount = (!HasState(1)) ? 1 : 0;
                           while (operators.O() > 0 && operators.h() is ParenthesisKind)
                           {
                              operators.d(operators.O() - 1);
                              argCount++;
                           }
                           ExpressionNode[] arguments = new ExpressionNode[argCount];
                           if (argCount > 0)
                           {
                              arguments = new ExpressionNode[argCount];
                              // Operands come off in reverse: with argCount 3 and operands a, b,
                              // c, c fills index 2 and a fills index 0. If operands run out first,
                              // the remaining slots stay null.
                              for (int k = 0; operands.O() > 0 && k < argCount; k++)
                              {
                                 arguments[argCount - k - 1] = (ExpressionNode)Pop(operands);
                              }
                           }
                           // More than one argument is accepted only for a function call, so a
                           // bare group such as (1,2) is rejected here.
                           if (argCount > 1 && operators.Count > 0 && !(operators.h() is BuiltInFunction))
                           {
                              return ValueFormatter.F(softErrors, ErrorCode.R, new System.Text.StringBuilder().Append("Missing function name. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                           }
                           if (operators.Count > 0 && operators.h() is BuiltInFunction)
                           {
                              BuiltInFunction function = (BuiltInFunction)Pop(operators);
                              // A function call is built only if the argument count is not above
                              // GetMinArgs and not below GetMaxArgs. The first test gives
                              // ErrorCode.n and the second gives ErrorCode.C.
                              if (arguments.Length > function.GetMinArgs())
                              {
                                 return ValueFormatter.F(softErrors, ErrorCode.n, new System.Text.StringBuilder().Append("Too much arguments. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                              }
                              if (arguments.Length < function.GetMaxArgs())
                              {
                                 return ValueFormatter.F(softErrors, ErrorCode.C, new System.Text.StringBuilder().Append("Missing arguments. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                              }
                              FunctionCallNode call = new FunctionCallNode(function, arguments, engine);
                              operands.e(call);
                           }
                           else
                           {
                              // Without a function, the marker must be an ArrayKind and at least
                              // one argument must exist. Argument 0, the only one the check above
                              // allows, is wrapped in a ParenthesizedNode.
                              if (operators.O() == 0 || (operators.Count > 0 && !(operators.h() is ArrayKind)) || arguments.Length == 0)
                              {
                                 return ValueFormatter.F(softErrors, ErrorCode.M, new System.Text.StringBuilder().Append("Unexpected closing parentheses. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                              }
                              operators.d(operators.O() - 1);
                              operands.e(new ParenthesizedNode(arguments[0], engine));
                           }
                           state = 4;
                        }
                        else
                        {
                           if (token.Equals(","))
                           {
                              // A comma at the start of an argument slot (bit 8 with bit 1 or 2),
                              // as in F(,2) or F(1,,3), pushes PendingArgument for the empty
                              // argument and sets state 4, so the next check passes.
                              if (HasState(8) && (HasState(2) || HasState(1)))
                              {
                                 operands.e(ExpressionNode.PendingArgument);
                                 state = 4;
                              }
                              // Outside an argument slot, a comma right after an operator is an
                              // error.
                              if (HasState(2))
                              {
                                 return ValueFormatter.F(softErrors, ErrorCode.k, new System.Text.StringBuilder().Append("Unexpected comma encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                              }
                              // Operators with a code at or above Scalar's are folded first, and
                              // state 10 then opens a new argument slot.
                              PushOperator(FunctionDescriptor.Scalar, reduce: true);
                              state = 10;
                           }
                           else
                           {
                              if (token.Equals("{"))
                              {
                                 if (HasState(4))
                                 {
                                    return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                 }
                                 // Items are pushed onto operators; rows and columns are counted
                                 // at ";" and "}", and every row must hold the same number of
                                 // items. For {1,2;3,4}, items is 1 after the first comma and 2 at
                                 // ";", which gives rows 1 and columns 2. At "}" rows becomes 2
                                 // and items 2, which matches.
                                 int rows = 0;
                                 int columns = 0;
                                 int items = 0;
                                 while (true)
                                 {
                                    if ((token = tokenizer.ReadToken()) == null)
                                    {
                                       return ValueFormatter.F(softErrors, ErrorCode.gwp, new System.Text.StringBuilder().Append("Missing closing bracket for array constant. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                    }
                                    // If ValueFormatter.F with 1 returns an operator for the
                                    // token, the next token is read as the item itself, and
                                    // reaching the end of input there is an error.
                                    if ((op = ValueFormatter.F(token, 1)) != null && (token = tokenizer.ReadToken()) == null)
                                    {
                                       return ValueFormatter.F(softErrors, ErrorCode.gwp, new System.Text.StringBuilder().Append("Missing closing bracket for array constant. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                    }
                                    // An item may be a token ValueFormatter.g accepts (whose value
                                    // CellUtil.p writes into a double), quoted text, a Sentinel.Y
                                    // error value, or TRUE or FALSE in any case. Anything else
                                    // fails.
                                    if (ValueFormatter.g(token))
                                    {
                                       double[] parsed = new double[1];
                                       CellUtil.p(token, parsed);
                                       operators.e(parsed[0]);
                                    }
                                    else
                                    {
                                       if (ValueFormatter.Y(token))
                                       {
                                          operators.e(PathUtil.N(token, 1, token.Length - 1).Replace("\"\"", "\""));
                                       }
                                       else
                                       {
                                          if ((error = Sentinel.Y(token)) != null)
                                          {
                                             operators.e(error);
                                          }
                                          else
                                          {
                                             if (token.ToUpper().Equals("TRUE"))
                                             {
                                                operators.e(true);
                                             }
                                             else
                                             {
                                                if (token.ToUpper().Equals("FALSE"))
                                                {
                                                   operators.e(false);
                                                }
                                                else
                                                {
                                                   return ValueFormatter.F(softErrors, ErrorCode.gwp, new System.Text.StringBuilder().Append("Invalid token encountered in array constant. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                }
                                             }
                                          }
                                       }
                                    }
                                    // When the leading operator is the same object as
                                    // BinaryOperatorKind.h, the item just pushed must be a double
                                    // and is replaced by its negation, so 3.0 becomes -3.0. A
                                    // non-number fails.
                                    if ((object)op == (object)BinaryOperatorKind.h)
                                    {
                                       object top = Pop(operators);
                                       if (!(top is double))
                                       {
                                          return ValueFormatter.F(softErrors, ErrorCode.gwp, new System.Text.StringBuilder().Append("Invalid token encountered in array constant. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                       }
                                       double value = (double)top;
                                       operators.e(value * -1.0);
                                    }
                                    // Reaching the end of input after an item is an error; ","
                                    // counts the item, and ";" counts it and closes a row.
                                    if ((token = tokenizer.ReadToken()) == null)
                                    {
                                       return ValueFormatter.F(softErrors, ErrorCode.gwp, new System.Text.StringBuilder().Append("Invalid token encountered in array constant. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                    }
                                    if (token.Equals(","))
                                    {
                                       items++;
                                       continue;
                                    }
                                    if (token.Equals(";"))
                                    {
                                       items++;
                                       rows++;
                                       // The first completed row fixes columns, and every later
                                       // row must match it.
                                       if (columns == 0)
                                       {
                                          columns = items;
                                       }
                                       else if (items != columns)
                                       {
                                          return ValueFormatter.F(softErrors, ErrorCode.e, new System.Text.StringBuilder().Append("The number of items in the rows of the array constant are not consistent. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                       }
                                       items = 0;
                                       continue;
                                    }

                                    if (token.Equals("}"))
                                    {
                                       rows++;
                                       items++;
                                       if (columns == 0)
                                       {
                                          columns = items;
                                       }
                                       else if (items != columns)
                                       {
                                          return ValueFormatter.F(softErrors, ErrorCode.e, new System.Text.StringBuilder().Append("The number of items in the rows of the array constant are not consistent. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                       }
                                       break;
                                    }
                                 }
                                 // Items were pushed in reading order, so filling from the last
                                 // row and column backwards restores that order. For {1,2;3,4}, 4
                                 // lands in values[1][1] and 1 in values[0][0].
                                 object[][] values = new object[rows][];
                                 for (int r = rows - 1; r >= 0; r--)
                                 {
                                    values[r] = new object[columns];
                                    for (int c = columns - 1; c >= 0; c--)
                                    {
                                       values[r][c] = Pop(operators);
                                    }
                                 }
                                 operands.e(new ArrayLiteral(values, engine));
                                 state = 4;
                                 continue;
                              }

                              // Numbers use a one-element array that CellUtil.p fills; its first
                              // slot becomes the NumberNode value.
                              if (ValueFormatter.g(token))
                              {
                                 if (HasState(4))
                                 {
                                    return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                 }
                                 double[] number = new double[1];
                                 CellUtil.p(token, number);
                                 operands.e(new NumberNode(number[0], engine));
                                 state = 4;
                              }
                              else
                              {
                                 // A non-null result from Sentinel.Y turns the token into an
                                 // ErrorNode operand.
                                 if ((error = Sentinel.Y(token)) != null)
                                 {
                                    if (HasState(4))
                                    {
                                       return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                    }
                                    operands.e(new ErrorNode(error, engine));
                                    state = 4;
                                 }
                                 else
                                 {
                                    // Names are tried before operators, references and functions.
                                    // A token becomes a name only if ValueFormatter.HF accepts it
                                    // and engine.FindName resolves it for this sheet.
                                    if (ValueFormatter.HF(token) && (node = engine.FindName(token, sheet)) != null)
                                    {
                                       if (HasState(4))
                                       {
                                          return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                       }
                                       operands.e(node);
                                       state = 4;
                                    }
                                    else
                                    {
                                       if (ValueFormatter.Y(token))
                                       {
                                          if (HasState(4))
                                          {
                                             return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                          }
                                          string literal = token.Replace("\"\"", "\"");
                                          operands.e(new TextLiteral(literal, engine));
                                          state = 4;
                                       }
                                       else
                                       {
                                          // With 1, ValueFormatter.F is tried only where no
                                          // operand comes before, and the result is pushed without
                                          // folding. With 2 and 3, an operand must come before and
                                          // pushing folds first. After 2 the state stays 4; after
                                          // 3 it becomes 2, so an operand must follow.
                                          if (!HasState(4) && (op = ValueFormatter.F(token, 1)) != null)
                                          {
                                             PushOperator(op, reduce: false);
                                             state = 2;
                                          }
                                          else
                                          {
                                             if ((op = ValueFormatter.F(token, 2)) != null)
                                             {
                                                if (!HasState(4))
                                                {
                                                   return ValueFormatter.F(softErrors, ErrorCode.d, new System.Text.StringBuilder().Append("Unexpected operator encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                }
                                                PushOperator(op, reduce: true);
                                                state = 4;
                                             }
                                             else
                                             {
                                                if ((op = ValueFormatter.F(token, 3)) != null)
                                                {
                                                   if (!HasState(4))
                                                   {
                                                      return ValueFormatter.F(softErrors, ErrorCode.d, new System.Text.StringBuilder().Append("Unexpected operator encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                   }
                                                   PushOperator(op, reduce: true);
                                                   state = 2;
                                                }
                                                else
                                                {
                                                   // Other tokens are tried as a cell or range
                                                   // reference through ResolveRange, using this call's
                                                   // sheet and origin.
                                                   if ((node = ResolveRange(token, sheet, row, column)) != null)
                                                   {
                                                      if (HasState(4))
                                                      {
                                                         return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                      }
                                                      operands.e(node);
                                                      state = 4;
                                                   }
                                                   else
                                                   {
                                                      // Next comes a built-in function from
                                                      // engine.GetDiagnostics().e, which must be followed
                                                      // directly by "(". That pushes the function and sets
                                                      // state 9 for the first argument slot. A function
                                                      // without "(", or any token nothing recognised, ends
                                                      // in the unexpected-token error.
                                                      BuiltInFunction function = engine.GetDiagnostics().e(token);
                                                      if (function != null)
                                                      {
                                                         if (HasState(4))
                                                         {
                                                            return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                         }
                                                         string next = tokenizer.ReadToken();
                                                         if ("(".Equals(next))
                                                         {
                                                            operators.e(function);
                                                            state = 9;
                                                            continue;
                                                         }
                                                         tokenizer.ResetLength();
                                                         state = 4;
                                                      }
                                                      return ValueFormatter.F(softErrors, ErrorCode.d, new System.Text.StringBuilder().Append("Unexpected token encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
                                                   }
                                                }
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
            

            // After the last token, a trailing operator fails. ReduceOperators(0) then folds every
            // entry with a code of 0 or more, and any operator still left fails.
            if (HasState(2))
            {
               return ValueFormatter.F(softErrors, ErrorCode.d, new System.Text.StringBuilder().Append("Unexpected operator encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
            }
            ReduceOperators(0);
            if (operators.Count > 0)
            {
               return ValueFormatter.F(softErrors, ErrorCode.d, new System.Text.StringBuilder().Append("Unexpected operator encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
            }
            // Exactly one operand must remain: more than one is an error, and none gives
            // ErrorCode.o.
            if (operands.Count > 1)
            {
               return ValueFormatter.F(softErrors, ErrorCode.B, new System.Text.StringBuilder().Append("Unexpected operand encountered. Offset: ").Append(tokenizer.GetPosition()).ToString(), formula, output);
            }
            if (operands.Count > 0)
            {
               ExpressionNode result = (ExpressionNode)Pop(operands);
               return result;
            }
            return ValueFormatter.F(softErrors, ErrorCode.o, "Unrecognized formula.", formula, output);
         }
         // A null or empty formula gives null rather than an error node.
         return null;
      }

      /// <summary>
      /// Parses one A1-style reference, with an optional sheet name and "!" in front, into a
      /// CellReference. A relative axis is stored as an offset from originRow or originColumn. With
      /// allowOpen, a missing row or column becomes AxisIndex.gwm instead of failing. Null means
      /// the text is not this kind of reference, and an unknown sheet yields an ErrorNode holding
      /// Sentinel.y.
      /// </summary>
      private ExpressionNode ParseA1Reference(string reference, int originRow, int originColumn, bool allowOpen)
      {
         bool rowRelative = false;
         bool columnRelative = false;
         bool absolute = false;
         bool hasColumn = false;
         bool hasRow = false;
         string columnText = null;
         string rowText = null;
         int rowIndex = -1;
         int columnIndex = -1;
         int start = -1;
         int pos = 0;
         string sheetName = null;
         // Everything before the first "!" is the sheet name; a trailing "!" leaves an empty
         // reference, which returns null.
         if ((pos = reference.IndexOf('!')) > -1)
         {
            sheetName = PathUtil.N(reference, 0, pos);
            reference = ((pos + 1 < reference.Length) ? PathUtil.K(reference, pos + 1) : "");
         }
         if (reference.Length <= 0)
         {
            return null;
         }
         pos = 0;
         reference = reference.ToUpper();
         // A leading "$" sets absolute, and it is cleared again when column characters follow.
         // Such a column is absolute, because columnRelative is true only when its run starts at
         // index 0.
         if (reference[0] == '$')
         {
            pos++;
            absolute = true;
         }
         if (pos < reference.Length && ValueFormatter.j(reference[pos]))
         {
            start = pos;
            columnRelative = (pos == 0);
            hasColumn = true;
            for (pos++; pos < reference.Length && ValueFormatter.j(reference[pos]); pos++)
            {
            }
            columnText = PathUtil.N(reference, start, pos);
            absolute = false;
         }
         // A column run longer than 3 characters is rejected.
         if (columnText != null && columnText.Length > 3)
         {
            return null;
         }
         // A "$" before the row makes the row absolute. A second "$" with no column between, as in
         // "$$3", returns null.
         if (pos < reference.Length && reference[pos] == '$')
         {
            if (absolute)
            {
               return null;
            }
            pos++;
            absolute = true;
         }
         if (pos < reference.Length && ValueFormatter.R(reference[pos]))
         {
            start = pos;
            pos++;
            hasRow = true;
            // rowRelative is fixed once, from whether a "$" came just before the row.
            for (rowRelative = !absolute; pos < reference.Length && ValueFormatter.R(reference[pos]); pos++)
            {
            }
            rowText = PathUtil.N(reference, start, pos);
         }
         // Any character left over, such as a space or a second "!", means the text is not a
         // reference.
         if (pos != reference.Length)
         {
            return null;
         }
         AxisIndex rowAxis = null;
         AxisIndex columnAxis = null;
         if (hasRow)
         {
            // Row text is 1-based, so "3" becomes index 2. A relative row then subtracts
            // originRow, so "3" parsed at origin row 1 stores offset 1.
            rowIndex = int.Parse(rowText) - 1;
            if (rowRelative)
            {
               rowIndex -= originRow;
            }
            rowAxis = new AxisIndex(rowIndex, rowRelative);
         }
         else if (allowOpen)
         {
            rowAxis = AxisIndex.gwm;
         }
         else
         {
            return null;
         }
         if (hasColumn)
         {
            // The column index comes from ValueFormatter.HR and, when relative, is shifted by
            // originColumn in the same way.
            columnIndex = ValueFormatter.HR(columnText);
            if (columnRelative)
            {
               columnIndex -= originColumn;
            }
            columnAxis = new AxisIndex(columnIndex, columnRelative);
         }
         else if (allowOpen)
         {
            columnAxis = AxisIndex.gwm;
         }
         else
         {
            return null;
         }
         int sheetId = -1;
         // A sheet prefix must not be empty. The name passes through ValueFormatter.c and
         // engine.Host.HHG, and -1 gives an ErrorNode, which Parse then takes as an operand
         // instead of trying other token kinds.
         if (sheetName != null)
         {
            if (sheetName.Length <= 0)
            {
               return null;
            }
            sheetName = ValueFormatter.c(sheetName);
            sheetId = engine.Host.HHG(sheetName);
            if (sheetId == -1)
            {
               return new ErrorNode(Sentinel.y, engine);
            }
         }
         // sheetId stays -1 when no sheet was named.
         return new CellReference(rowAxis, columnAxis, sheetId, engine);
      }

      /// <summary>
      /// Parses one R1C1-style reference into a CellReference without using an origin. A bracketed
      /// part such as R[-2] is stored as a relative offset exactly as written, and a bare number
      /// such as R3 as an absolute 0-based index (2). A lone R or C is a relative offset of 0.
      /// allowOpen and the sheet prefix work as in ParseA1Reference.
      /// </summary>
      private ExpressionNode ParseR1C1Reference(string reference, bool allowOpen)
      {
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
         int pos = 0;
         string sheetName = null;
         if ((pos = reference.IndexOf('!')) > -1)
         {
            sheetName = PathUtil.N(reference, 0, pos);
            reference = ((pos + 1 < reference.Length) ? PathUtil.K(reference, pos + 1) : "");
         }
         if (reference.Length <= 0)
         {
            return null;
         }
         pos = 0;
         reference = reference.ToUpper();
         if (reference[0] == 'R')
         {
            pos++;
            hasRow = true;
            start = pos;
            // A "[" makes the row relative, and start moves past it so the span keeps an optional
            // sign but not the bracket.
            if (pos < reference.Length && reference[pos] == '[')
            {
               pos++;
               start = pos;
               rowRelative = (inBracket = true);
               if (pos < reference.Length && (reference[pos] == '+' || reference[pos] == '-'))
               {
                  pos++;
               }
            }
            if (pos < reference.Length && ValueFormatter.R(reference[pos]))
            {
               for (pos++; pos < reference.Length && ValueFormatter.R(reference[pos]); pos++)
               {
               }
            }
            // If the span is "-2", as for R[-2], that is the offset. A "]" is consumed only while
            // a bracket is open; otherwise pos stops on it and the final length check fails.
            rowText = PathUtil.N(reference, start, pos);
            if (pos < reference.Length && reference[pos] == ']' && inBracket)
            {
               pos++;
               inBracket = false;
            }
         }
         if (pos < reference.Length && reference[pos] == 'C')
         {
            pos++;
            hasColumn = true;
            start = pos;
            // A column bracket is accepted only after any row bracket has been closed.
            if (pos < reference.Length && reference[pos] == '[' && !inBracket)
            {
               pos++;
               start = pos;
               inBracket = (columnRelative = true);
               if (pos < reference.Length && (reference[pos] == '+' || reference[pos] == '-'))
               {
                  pos++;
               }
            }
            if (pos < reference.Length && ValueFormatter.R(reference[pos]))
            {
               for (pos++; pos < reference.Length && ValueFormatter.R(reference[pos]); pos++)
               {
               }
            }
            columnText = PathUtil.N(reference, start, pos);
            if (pos < reference.Length && reference[pos] == ']' && inBracket)
            {
               pos++;
               inBracket = false;
            }
         }
         if (pos != reference.Length)
         {
            return null;
         }
         AxisIndex rowAxis = null;
         AxisIndex columnAxis = null;
         if (hasRow)
         {
            // Empty row text is allowed only without brackets and gives a relative offset of 0;
            // "R[]" returns null.
            if (rowText.Equals(""))
            {
               if (rowRelative)
               {
                  return null;
               }
               rowAxis = new AxisIndex(0, true);
            }
            else
            {
               // Bracketed values keep their sign as an offset, while bare values drop by one, so
               // R3 becomes 2 and R[3] stays 3.
               if (!int.TryParse(rowText, out rowIndex))
               {
                  return null;
               }
               if (!rowRelative)
               {
                  rowIndex--;
               }
               rowAxis = new AxisIndex(rowIndex, rowRelative);
            }
         }
         else if (allowOpen)
         {
            rowAxis = AxisIndex.gwm;
         }
         else
         {
            return null;
         }
         // The column follows the same rules as the row: "C" alone is offset 0, "C[]" is null, and
         // C5 becomes index 4.
         if (hasColumn)
         {
            if (columnText.Equals(""))
            {
               if (columnRelative)
               {
                  return null;
               }
               columnAxis = new AxisIndex(0, true);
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
               columnAxis = new AxisIndex(columnIndex, columnRelative);
            }
         }
         else if (allowOpen)
         {
            columnAxis = AxisIndex.gwm;
         }
         else
         {
            return null;
         }
         int sheetId = -1;
         if (sheetName != null)
         {
            if (sheetName.Length <= 0)
            {
               return null;
            }
            sheetName = ValueFormatter.c(sheetName);
            sheetId = engine.Host.HHG(sheetName);
            if (sheetId == -1)
            {
               return new ErrorNode(Sentinel.y, engine);
            }
         }
         return new CellReference(rowAxis, columnAxis, sheetId, engine);
      }

      /// <summary>
      /// Returns a node for a reference token, or null so that Parse can try other token kinds.
      /// Without ":" the text is one reference in the style engine.IsEvaluating selects. With ":"
      /// each trimmed side is parsed with allowOpen set, so a side holding only a row or only a
      /// column is accepted, and a side that fails may still resolve through engine.FindName.
      /// </summary>
      internal ExpressionNode ResolveRange(string text, int sheet, int row, int column)
      {
         if (text.Length <= 0)
         {
            return null;
         }
         int colon = -1;
         if ((colon = text.IndexOf(':')) == -1)
         {
            return (engine.IsEvaluating ? ParseR1C1Reference(text, allowOpen: false) : ParseA1Reference(text, row, column, allowOpen: false));
         }
         string first = PathUtil.N(text, 0, colon).Trim();
         string second = PathUtil.K(text, colon + 1).Trim();
         if (first.Length <= 0 || second.Length <= 0)
         {
            return null;
         }
         ExpressionNode startNode = engine.IsEvaluating ? ParseR1C1Reference(first, allowOpen: true) : ParseA1Reference(first, row, column, allowOpen: true);
         if (startNode == null && ValueFormatter.HF(first))
         {
            startNode = engine.FindName(first, sheet);
         }
         ExpressionNode endNode = engine.IsEvaluating ? ParseR1C1Reference(second, allowOpen: true) : ParseA1Reference(second, row, column, allowOpen: true);
         if (endNode == null && ValueFormatter.HF(second))
         {
            endNode = engine.FindName(second, sheet);
         }
         if (startNode == null || endNode == null)
         {
            return null;
         }
         // An error node from either side, such as one for an unknown sheet, is returned in place
         // of the range, checking the start side first.
         if (startNode is ErrorNode)
         {
            return startNode;
         }
         if (endNode is ErrorNode)
         {
            return endNode;
         }
         if (startNode is CellReference && endNode is CellReference)
         {
            CellReference startRef = (CellReference)startNode;
            CellReference endRef = (CellReference)endNode;
            // Two explicit sheets that differ give an ErrorNode holding Sentinel.a; a -1 on either
            // side means no sheet and is not compared.
            if (startRef.GetSheetId() != -1 && endRef.GetSheetId() != -1 && startRef.GetSheetId() != endRef.GetSheetId())
            {
               return new ErrorNode(Sentinel.a, engine);
            }
            AxisIndex startRow = startRef.GetRowAxis();
            AxisIndex startColumn = startRef.GetColumnAxis();
            AxisIndex endRow = endRef.GetRowAxis();
            AxisIndex endColumn = endRef.GetColumnAxis();
            // AxisIndex.j must accept both the row pair and the column pair, otherwise the text is
            // not taken as a range.
            if (!AxisIndex.j(startRow, endRow) || !AxisIndex.j(startColumn, endColumn))
            {
               return null;
            }
         }
         // Names and other nodes that are not CellReference reach this point without the sheet and
         // axis checks.
         return new RangeReference(startNode, endNode, engine);
      }

      /// <summary>
      /// True when any bit of mask is set in state, so HasState(8) is true for both 9 and 10.
      /// </summary>
      private bool HasState(int mask)
      {
         return (state & mask) != 0;
      }
      /// <summary>
      /// With reduce, entries whose category code is at least op's are folded first.
      /// FunctionDescriptor.Reference is then dropped, so passing it only triggers the fold.
      /// </summary>
      private void PushOperator(FunctionDescriptor op, bool reduce)
      {
         if (reduce)
         {
            ReduceOperators(op.GetCategoryCode());
         }
         if ((object)op != (object)FunctionDescriptor.Reference)
         {
            operators.e(op);
         }
      }
      /// <summary>
      /// Folds while operators.h() is a FunctionDescriptor whose code is not below precedence, so
      /// operators with equal codes fold left to right. A BinaryOperatorKind takes one operand into
      /// a UnaryOperatorNode. An InfixOperator takes two, popping the right one first so the left
      /// operand keeps its place. Any other entry stops the loop.
      /// </summary>
      private void ReduceOperators(int precedence)
      {
         while (operators.Count > 0 && operators.h() is FunctionDescriptor && !(((FunctionDescriptor)operators.h()).GetCategoryCode() < precedence))
         {
            if (!(operators.h() is BinaryOperatorKind))
            {
               if (!(operators.h() is InfixOperator))
               {
                  break;
               }
               InfixOperator infix = (InfixOperator)Pop(operators);
               ExpressionNode right = (ExpressionNode)Pop(operands);
               ExpressionNode left = (ExpressionNode)Pop(operands);
               BinaryOperatorNode binary = new BinaryOperatorNode(infix, left, right, engine);
               operands.e(binary);
            }
            else
            {
               BinaryOperatorKind prefix = (BinaryOperatorKind)Pop(operators);
               UnaryOperatorNode unary = new UnaryOperatorNode(prefix, (ExpressionNode)Pop(operands), engine);
               operands.e(unary);
            }
         }
      }
      /// <summary>
      /// Returns null instead of failing when stack.O() is 0 or less, so a missing operand becomes
      /// a null child of the new node rather than an exception here.
      /// </summary>
      private object Pop(ObjectList stack)
      {
         object result = null;
         if (stack.O() > 0)
         {
            result = stack.h();
            stack.d(stack.O() - 1);
         }
         return result;
      }
   }
}
