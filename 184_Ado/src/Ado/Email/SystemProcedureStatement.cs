/*
 * Specializes ProcedureStatement for statements where bzo.Pi() is set. The name then comes from
 * bzo.Pi().Wi(), and loading fills only AllParameters and ExecutableParameters, with no overload
 * selection or value binding. When bzo.Pi() is null it defers to the base loader, clearing
 * AllParameters first so the base load runs again.
 */
namespace Ado.Email
{
   using System;

   internal sealed class SystemProcedureStatement : ProcedureStatement
   {
      /// <summary>
      /// Unlike the base method, this override does not cache its result.
      /// </summary>
      protected internal override TableRef GetProcedureName()
      {
         TableRef name;
         if (bzo.Pi() == null)
         {
            name = base.GetProcedureName();
         }
         else
         {
            name = bzo.Pi().Wi();
         }
         return name;
      }

      protected internal override void BindParameterValues()
      {
         // Calls y directly, with no passthrough check and no name matching against the loaded
         // parameters.
         this.y(bzo, i, this.D.cV());
      }

      protected internal override void LoadParameters()
      {
         if (bzo.Pi() == null)
         {
            AllParameters = null;
            base.LoadParameters();
         }
         else
         {
            ValidateProcedureExists();
            if (AllParameters == null)
            {
               var name = GetProcedureName();
               try
               {
                  var y = name.y();
                  var F = name.F();
                  var C = name.C();
                  AllParameters = new ProcedureInfo(this.L().lT(y, F, C));
                  ExecutableParameters = new ProcedureInfo();
                  foreach (var parameter in AllParameters.y())
                  {
                     if (parameter.g() == 1 || parameter.g() == 4 || parameter.g() == 2)
                     {
                        ExecutableParameters.C(parameter);
                     }
                  }
               }
               catch (Exception ex)
               {
                  throw new CompilerException("StoredProcedureStatement", ErrorFormatter.P(ex), ex);
               }
            }
         }
      }
   }
}
