/*
 * Base for query handlers that pass filter nodes to a FilterTranslator and report which ones it
 * accepts. UB clears PendingError, runs the base handling while holding a lock on the instance,
 * and rethrows any error stored during that call. UD builds Context for the statement, calls the
 * subclass's Prepare, and then points the translator at the statement in Select mode. UK, Ue and
 * Ua return false when no translator is set or when it throws. UK also passes Unsupported errors
 * to ApplyErrors when a condition is refused.
 */
using System;
using evdefen.core;
using evdefen.odbc;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class FilterProcessorBase
   : QueryHandlerBase
   {
      protected internal FilterTranslator Translator;
      protected internal ColumnSet Context;
      protected internal Exception PendingError;
      
      public override IEntryScope UB(CommandRequest a)
      {
         IEntryScope e;
         // The lock makes clearing, the base call and the check one unit, so a PendingError seen
         // here cannot come from another request running on the same instance.
         lock (this)
         {
            this.PendingError = null;
            e = base.UB(a);
            bool m = this.PendingError == null;
            if (!m)
            {
               throw this.PendingError;
            }
         }
         IEntryScope o = e;
         return o;
      }
      
      protected internal override IEntryScope UD(RestrictionBag a)
      {
         // An exception anywhere in this block skips the remaining setup steps and is discarded,
         // but the base call below still runs.
         try
         {
            Context = nc.M(bhh, a.G());
            // Prepare runs after Context is built and before the translator is used, so Translator
            // must be non-null when Prepare returns, or the next line throws into the catch above.
            Prepare();
            Translator.SetContext(Context);
            Translator.SetMode(ParameterKind.Select);
            Translator.SetLabel(a.G());
            Translator.SetRoot(a);
         }
         catch (Exception)
         {
         }
         IEntryScope m = base.UD(a);
         return m;
      }
      
      protected internal override bool UK(EntityLink a)
      {
         bool e, o;
         bool q = !(Translator == null);
         if (!q)
         {
            o = false;
         }
         else
         {
            try
            {
               // TranslateNode only passes the list argument down to nested calls, so the null
               // list is never read, and the translator's Columns and Errors receive the results.
               e = Translator.TranslateNode(a, (RowList<FilterValue>) null, false);
               q = e;
               if (!q)
               {
                  ApplyErrors(ErrorCode.Unsupported);
               }
            }
            catch (Exception)
            {
               e = false;
            }
            o = e;
         }
         return o;
      }
      
      protected internal override bool Ue(SortItem a)
      {
         bool m;
         bool o = !(Translator == null);
         if (!o)
         {
            m = false;
         }
         else
         {
            try
            {
               // The translator is asked only when the base handler accepts the item; a base
               // refusal or any exception gives false.
               o = !base.Ue(a);
               if (!o)
               {
                  m = Translator.AcceptRow(a);
               }
               else
               {
                  m = false;
               }
            }
            catch (Exception)
            {
               m = false;
            }
         }
         return m;
      }
      
      protected internal override bool Ua(CommandNode a)
      {
         bool m;
         bool o = !(Translator == null);
         if (!o)
         {
            m = false;
         }
         else
         {
            try
            {
               // The same pattern as Ue: the base handler must accept the node before AcceptItem
               // decides.
               o = !base.Ua(a);
               if (!o)
               {
                  m = Translator.AcceptItem(a);
               }
               else
               {
                  m = false;
               }
            }
            catch (Exception)
            {
               m = false;
            }
         }
         return m;
      }
      
      public abstract void Prepare();
      
      /// <summary>
      /// Handles each recorded error whose reason equals a; errors with other reasons are skipped,
      /// and every matching error is passed to k with its possibly replaced expression.
      /// </summary>
      protected internal void ApplyErrors(ErrorCode a)
      {
         UnsupportedExpression e;
         BinaryExpression m;
         ColumnEnumerator<UnsupportedExpression> o = Translator.GetErrors().k();
         
         try
         {
            while (o.MoveNext())
            {
               e = o.Current;
               bool q = !(e.Reason == a);
               if (!q)
               {
                  q = !(e.Expression is BinaryExpression);
                  if (!q)
                  {
                     m = (BinaryExpression) e.Expression;
                     // Example: if the binary expression is an ExpressionAlias, or its y() is a
                     // ConstantExpression, the error is re-pointed at y() before k sees it; any
                     // other binary expression is passed on unchanged.
                     q = !((object) m is ExpressionAlias) && !((object) m.y() is ConstantExpression);
                     if (!q)
                     {
                        e.Expression = m.y();
                     }
                  }
                  k(e.Expression, a);
               }
            }
         }
         finally {
            bool q = o == null;

            if (!q)
            {
               ((IDisposable)o).Dispose();
            }
         }
      }
      
      protected FilterProcessorBase()
      {
      }
   }
}
