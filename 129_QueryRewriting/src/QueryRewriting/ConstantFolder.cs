/*
 * Replaces expressions that can be evaluated before execution with literals. RewriteExpression
 * sends Call, Aliased and Join nodes through FoldConstant. In phase 1 it also turns a Parameter
 * that carries a subquery into a "true" or "false" literal. It does this by rendering the subquery
 * to SQL, preparing it with an Executor, checking it with IsValid and running it.
 * RewriteTableSource applies the same folding to select items in phase 1. All evaluations share
 * one lazily created QueryContext.
 */
using System;

namespace QueryRewriting
{
   internal class ConstantFolder : QueryRewriter
   {
      private readonly SchemaReader reader;
      private QueryContext context;
      private Catalog catalog;

      public ConstantFolder(SchemaReader schemaReader)
      {
         reader = schemaReader;

         // The catalog supplies the resolver that FoldConstant asks about each expression.
         catalog = schemaReader.EM();
      }

      protected override Expression RewriteExpression(Expression expression)
      {
         // When folding yields null, the Parameter branch is skipped and the expression falls
         // through to the base rewriter at the end.
         if (expression is Call || expression is Aliased || expression is Join)
         {
            Literal constant = FoldConstant(expression);
            if (constant != null)
            {
               return constant;
            }
         }
         else if (CurrentPhase == (NodeKind) 1)
         {
            if (expression is Parameter)
            {

               Parameter parameter = (Parameter) (object) expression;
               JobHandle subquery = parameter.c();
               if (subquery != null)
               {
                  ExpressionFactory factory = ExpressionFactory.c();
                  factory.d().I(true);
                  factory.Q(subquery);
                  string sql = factory.n();

                  Query query = new Executor().Ta(reader, 1, sql);
                  // A subquery whose validation report has a nonzero outcome is not executed, and
                  // the parameter is left to the base rewriter.
                  if (!IsValid(reader, query))
                  {
                     return base.RewriteExpression(expression);
                  }
                  Result result = null;

                  try
                  {
                     result = query.Yv(null);
                     if (result.SK())
                     {
                        return new Literal((LiteralKind) 3, "true");
                     }

                     return new Literal((LiteralKind) 3, "false");
                  }
                  finally
                  {
                     // The result is closed on both return paths, and any exception from closing
                     // is discarded so it cannot replace the literal already chosen.
                     if (result != null)
                     {
                        try
                        {
                           result.Sj();
                        }
                        catch (Exception)
                        {
                        }
                     }
                  }
               }
            }
         }

         return base.RewriteExpression(expression);
      }

      /// <summary>
      /// Returns false only when the validator produces a report with a nonzero outcome. A missing
      /// query or command, or an exception thrown by the validator, counts as valid, so the
      /// subquery is still executed.
      /// </summary>
      private bool IsValid(SchemaReader schemaReader, Query query)
      {
         if (query == null || query.e() == null)
         {
            return true;
         }

         CommandText command = query.e();
         ExecutionScope scope = new ExecutionScope(command, 1);
         Plan plan = new Plan(schemaReader, scope);
         ReferenceValidator validator = new ReferenceValidator(schemaReader);
         ErrorReport report = null;

         try
         {
            report = validator.NS(plan);
         }
         catch (Exception)
         {
            return true;
         }

         if (report.NX() != (Outcome) 0)
         {
            return false;
         }

         return true;
      }

      protected override ColumnReference2 RewriteTableSource(ColumnReference2 column)
      {
         if (CurrentPhase == (NodeKind) 1)
         {
            if (column is ColumnReference)
            {
               ColumnReference reference = (ColumnReference) (object) column;
               Expression operand = reference.GetOperand();
               // Only a Call operand is rewritten, and the rebuilt reference keeps the original
               // table and name.
               if (operand != null && operand is Call)
               {
                  return new ColumnReference(reference.GetTable(), reference.GetName(), RewriteExpression(operand));
               }
            }
            else if (column is Call || column is Aliased)
            {
               Literal constant = FoldConstant(column);
               if (constant != null)
               {
                  // The folded value is wrapped with the original alias, so the select list keeps
                  // its column name.
                  return new NamedItem(column.GetAlias(), constant);
               }
            }
         }

         return base.RewriteTableSource(column);
      }

      /// <summary>
      /// Returns a literal, or null when the expression cannot be folded or evaluation throws. A
      /// Call is foldable only if evaluating it gives a non-null reader, YU and YM are both false,
      /// and the resolver's qv is true. Aliased and Join need only qv. Every other kind is never
      /// folded.
      /// </summary>
      private Literal FoldConstant(Expression expression)
      {
         Resolver resolver = catalog.qD(expression);
         bool foldable;
         if (expression is Call)
         {
            Reader result = null;
            try
            {
               result = resolver.qE(GetContext());
            }
            catch (Exception)
            {
            }

            foldable = result != null && !result.YU() && !result.YM() && resolver.qv();
         }
         else if (expression is Aliased || expression is Join)
         {
            foldable = resolver.qv();
         }
         else
         {
            foldable = false;
         }

         if (foldable)
         {
            object value = null;
            try
            {
               if (expression is Call)
               {
                  Call call = (Call) (object) expression;
                  // A call with no arguments is first looked up by name in the context's map, and
                  // the resolver evaluates it only when that lookup yields nothing.
                  if (call.I().V() == 0)
                  {
                     if (GetContext().RU().ContainsKey(((ColumnReference2) call).GetName()))
                     {
                        value = GetContext().RU().c(((ColumnReference2) call).GetName());
                     }
                  }
               }

               if (value == null)
               {
                  value = resolver.Ta(GetContext(), null);
               }

               ServerVersion version = resolver.qS(GetContext());
               // Only a Lookup resolver passes its version a second time; every other resolver
               // passes null there.
               ServerVersion lookupVersion = resolver is Lookup ? version : null;
               return new Literal(new ConstantInfo(version.Major, value, reader.Ea(), lookupVersion));
            }
            catch (Exception)
            {
            }
         }

         return null;
      }

      /// <summary>
      /// The context is built on first use with the CurrentNode of that moment, and later calls
      /// reuse it even if the current node has changed since.
      /// </summary>
      private QueryContext GetContext()
      {
         if (context == null)
         {
            context = new DefaultContext(reader, CurrentNode, null);
         }

         return context;
      }
   }
}
