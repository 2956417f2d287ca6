/*
 * Two kinds of subquery values. REz accepts a one-column result, collects its non-null values into
 * RwF, a sorted set of distinct values, and renders them as an IN list of quoted literals, or null
 * when none remain. RwR accepts one column with Lj() no more than 1 and takes the first row's
 * value, or RQg.o when there is no row.
 */
using System;
using System.Collections.Generic;
using draleRex;

namespace draleRex {
   // collects the values of a subquery and renders them as an IN list
   internal class REz : RJP {

      internal REz(ta table, string name, RQU unit, RJi expression, UC session) : base(table, name, unit, expression, session, true) {
      }

      protected override RJV I(ta table, string name, RQU unit, RJi expression, UC session) {
         RJV copy = new REz(table, name, unit, expression, session);
         return copy;
      }

      protected override bool nK(UU reader) {
         bool single = reader.Lc() == 1;
         return single;
      }

      protected override RQi nf(UU reader) {
         zt[] columns = reader.Ln();
         int type = columns[0].C();
         // Type 16 is VARCHAR, and for it the set compares values by their text form.
         bool asText = type == 16;
         var values = new RwF(asText);

         while (reader.LI()) {
            var value = reader.LZ(0);
            if (value != null)
            {
               values.g(new RQL(value, type));
            }
         }

         RQi result = values;
         return result;
      }

      protected override String ny(REw rso) {
         RwF values = (RwF)this.d(rso);
         if (values.H() == 0)
            return null;

         RxP text = new RxP();
         text.MO("IN (");

         bool any = false;
         foreach (RQi value in values.Keys)
         {
            if (value.sh()) // NULL values are skipped
            {
               continue;
            }
            if (any)
            {
               text.MO(", ");
            }
            // Each value is rendered with the alternate conversion service and embedded quotes are
            // doubled, so O'Brien becomes 'O''Brien'.
            text.MO("'").MO(QuoteLiteral(RED.J(false).k(value.sU()))).MO("'");
            any = true;
         }
         // If every value was skipped, no IN list is produced.
         if (!any)
            return null;

         text.MO(")");
         var result = text.ToString();
         return result;
      }

      private static string QuoteLiteral(string literal) {
         return literal == null ? literal : literal.Replace("'", "''");
      }
   }

   // sorted set of distinct values
   internal sealed class RwF : RJa<RQi, object>, RQi {
      private bool compareAsText;

      public RwF(bool asText) : base((IComparer<RQi>)new RwF.mW()) {
         compareAsText = asText;
      }

      public void g(RQi value) {
         // When comparing as text, F looks up the value's text form, while g stores the value as
         // given.
         if (!this.F(value)) {
            A(value, Present);
         }
      }

      public bool F(RQi value) {
         if (compareAsText && !value.sh()) {
            value = new RQL(RED.J(false).k(value.sU()));
         }
         bool found = ContainsKey(value);
         return found;
      }

      public object sU() {
         object result = null;
         return result;
      }

      public void II(object value) {
      }

      public void Is(object value) {
      }

      public bool sh() {
         bool empty = H() == 0;
         return empty;
      }

      public int In(RQi other) {
         int result = 0;
         return result;
      }

      public int sG() {
         int result = RQK.Pf.U.F();
         return result;
      }

      public int sD() {
         int result = -99;
         return result;
      }

      private static object Present = new object();

      // orders NULL values first
      public sealed class mW : IComparer<RQi> {
         public int Compare(RQi left, RQi right) {
            // NULLs sort first; two NULLs compare as 0, and any other pair uses left.In(right).
            int result = left.sh() ? (right.sh() ? 0 : -2147483647) : (right.sh() ? int.MaxValue : left.In(right));
            return result;
         }

         public mW() {
         }
      }
   }

   // takes the single value of a subquery
   internal class RwR : RJP {

      internal RwR(ta table, string name, RQU unit, RJi expression, UC session) : base(table, name, unit, expression, session, true) {
      }

      protected override RJV I(ta table, string name, RQU unit, RJi expression, UC session) {
         RJV copy = new RwR(table, name, unit, expression, session);
         return copy;
      }

      protected override bool nK(UU reader) {
         // A result with more than one column, or with Lj() greater than 1, is rejected.
         bool single = reader.Lc() == 1 && !(reader.Lj() > 1);
         return single;
      }

      protected override RQi nf(UU reader) {
         // Only the first row is read, converted to the column's own type.
         RQi result = reader.LI() ? (RQi)new RQL(reader.WM(0, reader.Ln()[0].C())) : RQg.o;
         return result;
      }
   }
}
