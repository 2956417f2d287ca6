/*
 * Drops repeated rows for a DISTINCT clause. It remembers each value already returned, in a
 * separate set per group key, and turns any repeat into an empty result. ApplyParameters empties
 * every set, so a run with new parameters starts fresh.
 */
using System;

namespace Compression {
 internal class DistinctOperator : DelegatingOperator {
     private KeyValueMap<int, KeyValueMap<object, object>> seenValues = 
      new KeyValueMap<int, KeyValueMap<object, object>> ();

     public DistinctOperator (DistinctSpec d, NodeOptions h) : base ("DISTINCT", h) {
         Wt (d);
     }

     /// <summary>
     /// A ConditionItem child whose gH() equals "*" is rejected with a syntax error; any other
     /// child, or null, is attached.
     /// </summary>
     public override void AttachChild (OperatorNode d, OperatorNode h) {
      bool l = h == null || ! (h is ConditionItem);
      if (! l) {
          l = ! Equality.u (((ConditionItem) h).gH (), "*");
          if (! l) {
              throw new Exception ("Incorrect syntax near '*': " + Jt ());
          }
      }
      base.AttachChild (d, h);
     }

     public override void ApplyParameters (CompositionState d) {
      base.ApplyParameters (d);

      foreach (KeyValueMap<object, object> h in seenValues.Values) {
          h.Clear ();
      }
     }

     public override void PropagateLimit (int d) {
      bool h = JL () == null;
      if (! h) {
          JL ().PropagateLimit (d);
      }
     }
     private static IEntryKey EmptyResult = EmptyKey.t;

     private static ParameterSet DefaultKey = new ConstantKey (0);

     /// <summary>
     /// A null row, or one whose Jx() is true, yields EmptyResult. Otherwise the group key comes
     /// from JL() when YV() holds, else from the shared DefaultKey. The first row with a given JE()
     /// value in its group passes, and later ones yield EmptyResult.
     /// </summary>
     protected override IEntryKey RewritePredicate (IEntryKey d) {
      IEntryKey p;
      bool r = d != null && ! d.Jx ();
      if (! r) {
          p = EmptyResult;
      } else {
          ParameterSet h = JL () != null && JL ().YV () ? ((KeyedNode) JL ()).YM () : DefaultKey;
          r = seenValues.ContainsKey (h.YA ());
          if (! r) {
              seenValues.T (h.YA (), new KeyValueMap<object, object> ());
          }

          KeyValueMap<object, object> l = seenValues.X (h.YA ());
          r = ! l.ContainsKey (d.JE ());
          if (! r) {
              p = EmptyResult;
          } else {
              l.T (d.JE (), EmptyResult);
              p = d;
          }
      }
      return p;
     }

     /// <summary>
     /// Values pass through unchanged; only rows are deduplicated.
     /// </summary>
     protected override IEntryKey RewriteOutputPredicate (IEntryKey d) {
      IEntryKey h = d;
         return h;
     }
 }
}
