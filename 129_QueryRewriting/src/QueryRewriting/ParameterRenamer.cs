/*
 * Replaces non-W literals in phases 3 and 1 with numbered placeholders named "@" plus a number.
 * Each placeholder is added to the current node's list and to the list of every saved state on the
 * phase stack that has one. Numbering starts after the current node's existing entries and then
 * continues through parameterIndex for the life of the instance. Expression lists are rewritten
 * item by item, a column's operand is rewritten in phase 1, and comparisons with operators 8 or 7
 * are not visited.
 */
namespace QueryRewriting
{
   internal class ParameterRenamer : QueryRewriter
   {
      protected override Expression RewriteExpression(Expression expression)
      {
         if (CurrentPhase == (NodeKind) 3 || CurrentPhase == (NodeKind) 1)
         {
            if (expression is Literal)
            {
               Literal literal = (Literal) (object) expression;
               if (!literal.W())
               {
                  int index;
                  // Example: if the node list holds 2 entries at the first replacement, the index
                  // becomes 3 and gives "@3". The next replacement gives "@4" whatever node is
                  // current, because the counter is never reset.
                  if (parameterIndex != -1)
                  {
                     parameterIndex++;
                     index = parameterIndex;
                  }
                  else
                  {
                     index = CurrentNode.n().V() + 1;
                     parameterIndex = index;
                  }

                  string name = "@" + index;
                  Literal parameter = new Literal(name, literal.GetDataType());
                  CurrentNode.n().Add(parameter);

                  // The same placeholder object is added to each enclosing saved state, from the
                  // top of the stack down.
                  for (int i = PhaseStack.d() - 1; i >= 0; i--)
                  {
                     SavedState state = PhaseStack.d(i);
                     if (state.B != null && state.B.n() != null)
                     {
                        state.B.n().Add(parameter);
                     }
                  }

                  return parameter;
               }
            }
            else if (expression is ExpressionList)
            {
               // Each rewritten item is written back into the array from A(), and the same
               // ExpressionList object is returned.
               Expression[] items = ((ExpressionList) (object) expression).A();
               for (int i = 0; i < items.Length; i++)
               {
                  Expression item = items[i];
                  items[i] = RewriteExpression(item);
               }

               return expression;
            }
         }

         return base.RewriteExpression(expression);
      }

      protected override ColumnReference2 RewriteTableSource(ColumnReference2 column)
      {
         if (CurrentPhase == (NodeKind) 1)
         {
            if (column is ColumnReference)
            {
               ColumnReference reference = (ColumnReference) (object) column;
               if (reference.GetOperand() != null)
               {
                  Expression operand = RewriteExpression(reference.GetOperand());
                  // A new reference is built only when the operand object actually changed; it is
                  // created with the name and operand only, not the table.
                  if ((object) operand != (object) reference.GetOperand())
                  {
                     return new ColumnReference(reference.GetName(), operand);
                  }
               }

            }
         }

         return base.RewriteTableSource(column);
      }

      protected override Condition RewritePredicate(Condition condition)
      {
         if (condition is Binary)
         {
            Binary binary = (Binary) (object) condition;
            // Comparisons with these operators are returned without visiting their operands, so
            // any literals inside them keep their values.
            if ((ComparisonOperator) 8 == binary.V() || (ComparisonOperator) 7 == binary.V())
            {
               return condition;
            }
         }

         return base.RewritePredicate(condition);
      }

      /// <summary>
      /// The value -1 means no placeholder has been issued yet, so the next one is numbered from
      /// the current node's list.
      /// </summary>
      private int parameterIndex = -1;
   }
}
