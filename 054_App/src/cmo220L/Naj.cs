/*
 * Rewrites call nodes: it recurses into both children of Njw nodes, and for other Njl nodes runs
 * an NvB visitor, then rebuilds the call's arguments with renamed NDf entries.
 */
using System;
using System.Collections.Generic;
using cmo220L;
namespace cmo220L {
   internal sealed class Naj : NaD {
      public Naj(NaD parent, IList<Exception> errors)
         : base(parent, errors) {
      }
      public override void mj(Npr node, tmj context) {
         // Nodes that are not Njl are left untouched.
         if (!(node is Njl)) {
         } else if (node is Njw) {
            mj(((Njw)node).A(), context);
            mj(((Njw)node).G(), context);
         } else {
            var visitor = new NvB(this, g, context);
            node.Wg(visitor);
            var call = (Njh)node;
            var arguments = new NpC<NDu>();
            var count = 0;
            using (var enumerator = call.Fz().C()) {
               while (enumerator.MoveNext()) {
                  NDu argument = enumerator.Current;
                  if (argument.aP()) {
                     arguments.Add(argument);
                  } else if (argument is NDf) {
                     count++;
                     // NDf arguments failing aP() are numbered in order, so three become c1, c2,
                     // c3, while other arguments keep their place.
                     arguments.Add(new NDf(argument.f(), "c" + count, ((NDf)argument).M(), ((NDf)argument).Y()));
                  } else {
                     arguments.Add(argument);
                  }
               }
            }

            // With no renames the original argument list is kept.
            if (count > 0) {
               call.Wi(arguments);
            }
         }
      }
   }
}
