/*
 * Swaps the two sides of a two-table join. The joined column references trade places, RIGHT and
 * LEFT modes are exchanged, the first two expand targets are swapped, and "*" projections are
 * replaced by markers for both sides. The constructor accepts only an ExpandExpression whose nR()
 * name matches the join's left side, and throws otherwise.
 */
using System;

namespace Compression {
 internal sealed class JoinInverter : NodeRewriter {
     private ExpandExpression expandExpression;

     private ColumnRef leftColumn;

     private ColumnRef rightColumn;

     private static bool SameName (ColumnRef d, ColumnRef o) {
      bool p = Equality.u (d.G (), o.G ());
      return p;
     }

     public JoinInverter (IOperation d, PgE o, ExecutionTracer p) {
         p.UK ("2-tables join inversion required to proceed " + 
          "with optimization.", LogLevel.Warning);

         // extract tables
         JoinSides s = (JoinSides) o.e ();
         leftColumn = s.GetLeft ();
         rightColumn = s.GetRight ();

         bool t = d is ExpandExpression && leftColumn != null && rightColumn != null && SameName (d.nR (), leftColumn);
         if (! t) {
             throw new Exception ("Internal join modification error.");
         }

         expandExpression = (ExpandExpression) d;
     }

     /// <summary>
     /// FULL and INNER are symmetric and come back unchanged; any other mode cannot be inverted and
     /// throws.
     /// </summary>
     private ExecutionMode InvertMode (ExecutionMode d) {
      ExecutionMode o;
      bool p = ! (d == ExecutionMode.Right);
      if (! p) {
          o = ExecutionMode.Left;
      } else {
          p = ! (d == ExecutionMode.Left);
          if (! p) {
           o = ExecutionMode.Right;
          } else {
           p = d == ExecutionMode.Full || d == ExecutionMode.Inner;
           if (! p) {
               throw new Exception ("Internal join modification error.");
           }
           o = d;
          }
      }
      return o;
     }

     /// <summary>
     /// Rewrites at most one unqualified "*" member per call and reports whether it did, so
     /// TryInvertJoin keeps calling it until it returns false.
     /// </summary>
     private bool SwapStarMembers (IExpressionList<EntityProperty> d) {
      for (int o = 0; o < d.j (); o ++) {
          EntityProperty p = d.o (o);
          ColumnRef s = p.nY ();
          if (s == null && p.i ().Equals ("*")) {
              ComplexTypeMarker t = new ComplexTypeMarker (rightColumn);
              ComplexTypeMarker w = new ComplexTypeMarker (leftColumn);
              d.P (o, w);
              d.X (o, t);
              return true;
          }
      }
      return false;
     }

     /// <summary>
     /// An ExpandExpression with more than one entry in its m() list has its first two entries
     /// swapped; anything else goes to the base rewriter. Star members are rewritten only when the
     /// operation is the one given to the constructor.
     /// </summary>
     protected override bool TryInvertJoin (IOperation d) {
      bool o = false, y;
      if (d is ExpandExpression) {
          IExpressionList<ColumnRef> p = ((ExpandExpression) d).m ();
          y = p.j () > 1;
          if (y) {
              ColumnRef s = p.o (0), t = p.o (1);
              p.P (0, t);
              p.P (1, s);
              o = true;
          }
      }

      if (! o) {
          o = base.TryInvertJoin (d);
      }

      y = o && d == expandExpression;
      if (y) {
          IExpressionList<EntityProperty> w = expandExpression.nU ();
          do {
              y = SwapStarMembers (w);
          } while ( y ) ;
      }
      bool x = o;
      return x;
     }

     protected override ClauseNode RewriteClause (ClauseNode d) {
      Direction o;
      ClauseNode p;
      bool s = ! (d == null);
      if (! s) {
          p = null;
      } else {
          o = d.i ();
          // The clause is rebuilt with the inverted mode and the rewritten column; the other three
          // values are carried over.
          p = new ClauseNode (InvertMode (d.Q ()), RewriteColumn (d.s ()), 
              o, d.j (), d.X ());
      }
      return p;
     }

     /// <summary>
     /// Matches by reference identity, not by name. A side that is met is replaced by a copy of the
     /// opposite side, with its clause rewritten, and the field is updated to hold that copy.
     /// </summary>
     protected override ColumnRef RewriteColumn (ColumnRef d) {
      ColumnRef o, p, s;
      bool t = d == leftColumn;
      if (! t) {
          t = d == rightColumn;
          if (! t) {
              s = d;
          } else {
              o = new ColumnRef.ColumnRefBuilder (leftColumn).o (RewriteClause (d.v ())).D ();
              rightColumn = o;
              s = o;
          }
      } else {
          p = new ColumnRef.ColumnRefBuilder (rightColumn).o (RewriteClause (d.v ())).D ();
          leftColumn = p;
          s = p;
      }
      return s;
     }
 }
}
