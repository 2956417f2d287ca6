/*
 * Rewrites a select whose output columns are all COUNT or SUM calls over flag-typed integer
 * expressions into an outer query over an inner query that selects a single COUNT, then runs the
 * rewritten expression. REa.J asks REg, through RES.C, for the rewritten tJ; when the statement
 * does not qualify, the result is null and J returns null. RES fixes the order: nM rewrites the
 * statement, then OK wraps the result together with the original expression and context. REg
 * records the recognized aggregate calls while scanning the columns and the condition.
 */
using System;
using draleRex;

namespace draleRex {
   internal class REa {
      private UC session = null;

      public REa(UC owner) {
         session = owner;
      }

      public UU J(tP statement, RFQ parameters, int flags, RJi expression, Lo context) {
         if (statement == null)
            return null;
         hP info = session.La(statement);
         RJi rewritten = null;
         try {
            RES finder = new REg(statement, info);
            rewritten = finder.C(expression, context);
            // A null rewrite means the statement did not qualify; otherwise the rewritten
            // expression runs with the caller's parameters and flags.
            return (rewritten == null) ? null : rewritten.y(null, parameters, flags, null, null);
         }
         finally {
            // This cleanup happens only after a rewrite: the rewritten expression gets LW(null)
            // and the context gets LW with the original expression.
            if (rewritten != null) {
               rewritten.LW(null);
               context.LW(expression);
            }
         }
      }
   }

   internal abstract class RES {
      private hP info;
      private tP statement; // original statement to rewrite

      protected abstract tJ nM(tP source);
      protected abstract RJi OK(RJi expression, Lo context, tJ rewritten);

      protected RES(tP source, hP sourceInfo) {
         info = sourceInfo;
         statement = source;
      }

      /// <summary>
      /// Returns the function info only for a call expression that info.KG resolves and whose fK()
      /// holds; anything else yields null.
      /// </summary>
      protected PD k(oS expression) {
         if (!(expression is xP)) {
            return null; // invalid
         }
         PD function = info.KG((xP)expression);
         if (function == null || !function.fK()) {
            return null; // invalid
         }
         return function; // valid
      }

      // valid if not null and not CONSTANT
      protected bool r(PD function) {
         // A function must also satisfy fL() to count as valid.
         bool valid = (function != null) && (function.fL()) && !(function is RhE);
         return valid;
      }

      public RJi C(RJi expression, Lo context) {
         // nM must run first, because OK receives its result; a null rewrite stops here.
         tJ rewritten = nM(statement);
         if (rewritten == null)
            return null;
         return OK(expression, context, rewritten);
      }
   }

   // finds COUNT or SUM aggregates over flag columns and rewrites the query around a COUNT
   internal sealed class REg : RES {
      private RQE<xP> aggregates = new RQE<xP>();

      public REg(tP source, hP sourceInfo) : base(source, sourceInfo) {
      }

      private static string SumName = "SUM";
      private static string CountName = "COUNT";

      private xP CreateCount() {
         var arguments = new oE<oS>();
         arguments.Add(new BL());
         xP count = new xP(CountName, arguments);
         return count;
      }

      private xP CountCall() {
         xP count = CreateCount();
         return count;
      }

      // accepts integer expressions; with strict checking the type hint must be 1
      private bool IsFlag(oS expression, bool strict) {
         BC type = expression.Ia();
         if (type == null || type.V() != 11 || (strict && !(type.t(-1000) == 1)))
            return false;
         return true;
      }

      private bool Recognize(oS expression) {
         PD function = base.k(expression);
         if (function == null)
            return false;
         // Only COUNT or SUM with exactly one argument that passes the strict flag check
         // qualifies.
         if (RwD.o(function.KZ(), CountName) || RwD.o(function.KZ(), SumName)) {
            var arguments = ((xP)expression).k();
            if (arguments != null && arguments.Y() == 1 && IsFlag(arguments.o(0), true))
            {
               // A call is still recognized when r rejects it but is then not recorded, so a
               // statement made only of such calls fails the aggregates check in Rewrite.
               if (base.r(function))
                  aggregates.Add((xP)expression);
               return true;
            }
         }
         return false;
      }

      private xF RewriteCondition(ot condition) {
         if (!(condition is xF))
            return null; // invalid
         xF binary = (xF)condition;
         if (binary == null)
            return null; // invalid
         // Whichever side is an aggregate is replaced by a reference to the new COUNT's name,
         // while the operator and the other, flag-typed side stay; for example, SUM(f) = x becomes
         // a COUNT reference = x. Recognize also records the aggregate here.
         if (Recognize(binary.N()) && IsFlag(binary.p(), false)) {
            xP count = CountCall();
            return (count == null) ? null : new xF(new xh(CountCall().S()), binary.g(), binary.p());
         }
         if (Recognize(binary.p()) && IsFlag(binary.N(), false)) {
            xP count = CountCall();
            return (count == null) ? null : new xF(binary.N(), binary.g(), new xh(CountCall().S()));
         }
         return null;
      }

      private tJ Rewrite(tP statement) {
         if (!(statement is tJ))
            return null;
         // Statements with a non-empty ss() or sf() list are never rewritten, and neither are
         // scopes where any of m, d, e or w holds.
         if (statement.ss() != null && statement.ss().Y() > 0) {
            return null;
         }
         if (statement.sf() != null && statement.sf().Y() > 0) {
            return null;
         }
         tS scope = statement.IG();
         if (scope.m() || scope.d() || scope.e() || scope.w()) {
            return null;
         }
         oD<og> columns = statement.ID().r();
         try {
            while (columns.MoveNext())
            {
               og column = columns.get_Current();
               // Every output column must be a recognized aggregate, otherwise the whole rewrite
               // is abandoned.
               if (!Recognize(column)) {
                  return null;
               }
            }
         }
         finally
         {
            if (columns != null) {
               ((System.IDisposable)columns).Dispose();
            }
         }
         var condition = RewriteCondition(((tJ)statement).C());
         if (condition == null) {
            return null;
         }
         if (aggregates.Y() == 0) {
            return null;
         }
         // The inner query selects only COUNT, and the outer query reads from the inner scope,
         // filters with the rewritten condition and outputs, for each original column, a reference
         // to that COUNT under the column's S().
         tJ inner = (tJ)statement.Ih();
         tS innerScope = new tS(inner, statement.t(), statement.IG().i());

         var outputColumns = new oE<og>();
         columns = statement.ID().r();
         try {
            while (columns.MoveNext())
            {
               og column = columns.get_Current();
               xh reference = new xh(innerScope, CountCall().S(), column.S());
               outputColumns.Add(reference);
            }
         }
         finally
         {
            if (columns != null) {
               ((System.IDisposable)columns).Dispose();
            }
         }

         var outer = (tJ)statement.Ih();
         outer.t(null);
         var innerColumns = new oE<og>();
         innerColumns.Add(CountCall());
         inner.t(null);
         inner.yx(innerColumns);
         outer.yE(innerScope);
         outer.yR(condition);
         outer.yx(outputColumns);

         return outer;
      }

      protected override tJ nM(tP source) {
         return Rewrite(source);
      }

      protected override RJi OK(RJi expression, Lo context, tJ rewritten) {
         var result = new REV(expression, context, rewritten);
         return result;
      }
   }
}
