/*
 * Validates a request by asking a FilterTranslator whether it can take each formula. ValidateQuery
 * builds Context from CurrentContext, calls the subclass's Initialize, and points the translator
 * at the statement in Select mode. Any setup exception is stored in PendingException.
 * ValidateRequest clears PendingException, runs the base validation while holding a lock on the
 * instance, and rethrows an exception stored during that call. IsFormulaSupported returns false
 * when no translator is set or when it throws.
 */
using System;
using evdefen.core;
using evdefen.odbc;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class TranslatingProcessorBase
   : QueryFeatureValidator
   {
      protected internal FilterTranslator Translator;
      protected internal ColumnSet Context;
      protected internal Exception PendingException;
      
      public override IEntryScope ValidateRequest(CommandRequest b)
      {
         IEntryScope d;
         lock (this)
         {
            PendingException = null;
            d = base.ValidateRequest(b);
            bool e = PendingException == null;
            if (!e)
            {
               throw PendingException;
            }
         }
         IEntryScope g = d;
         return g;
      }
      
      protected internal override IEntryScope ValidateQuery(RestrictionBag b)
      {
         try
         {
            Context = nc.M(CurrentContext, b.G());
            this.Initialize();
            Translator.SetContext(Context);
            Translator.SetMode(ParameterKind.Select);
            Translator.SetLabel(b.G());
            Translator.SetRoot(b);
         }
         catch (Exception e)
         {
            // The exception is kept instead of thrown here, and only ValidateRequest rethrows it,
            // after the base validation has finished.
            PendingException = e;
         }
         IEntryScope g = base.ValidateQuery(b);
         return g;
      }
      
      public abstract void Initialize();
      
      protected internal override bool IsFormulaSupported(EntityLink b)
      {
         bool e;
         bool g = !(Translator == null);
         if (!g)
         {
            e = false;
         }
         else
         {
            try
            {
               // A refusal here does not call ApplyErrors, so the Unsupported entries stay only in
               // the translator's Errors list.
               e = Translator.TranslateNode(b, (RowList<FilterValue>) null, false);
            }
            catch (Exception)
            {
               e = false;
            }
         }
         return e;
      }
      
      protected TranslatingProcessorBase()
      {
      }
   }
}
