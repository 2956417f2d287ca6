/*
 * Holds a list of filter clauses and a flag marking the set as a disjunction, and builds new sets
 * from pairs of sets without changing either input. Multiply pairs every clause of one set with
 * every clause of the other through MergeInto, Simplify pairs them through Or and prunes true and
 * false results, and Normalize negates the clauses and folds them into one. Collapse is the only
 * method that changes its own set: it folds the list into the result clause that IsTrue, IsFalse
 * and ToString read, so it must run before IsTrue or IsFalse.
 */
using System.Collections.Generic;

namespace QueryRewriting {
   internal sealed class PredicateSet {
      private ValueList<FilterClause> predicates;
      /// <summary>
      /// Set only by Collapse; until then it is null, which ToString reports as "Evaluation...".
      /// </summary>
      private FilterClause result;
      private readonly IExecutionContext context;

      private readonly bool disjunction;
      
      public PredicateSet(ValueList<FilterClause> list, bool isDisjunction, IExecutionContext context) {
         predicates = list;
         disjunction = isDisjunction;
         this.context = context;
      }

      /// <summary>
      /// Builds a single-clause set that is not a disjunction.
      /// </summary>
      public PredicateSet(bool flag, string condition, bool? expected, ConditionGroup group, IExecutionContext context) : this(flag, condition, expected, group, false, context) {}

      public PredicateSet(bool flag, string condition, bool? expected, ConditionGroup group, bool isDisjunction, IExecutionContext context) : this(new FilterClause(flag, condition, expected, false, group), isDisjunction, context) {
      }

      private PredicateSet(FilterClause clause, bool isDisjunction, IExecutionContext context) {
         predicates = new ValueList<FilterClause>(); predicates.Add(clause); disjunction = isDisjunction;
         this.context = context;
      }

      public bool IsDisjunction() {
         return disjunction;
      }
      /// <summary>
      /// The result holds the output of every pairing: with 2 and 3 clauses, MergeInto runs 6
      /// times, each call adding to merged, and the result is a disjunction if either input was.
      /// </summary>
      public PredicateSet Multiply(PredicateSet other) {
         var merged = new ValueList<FilterClause>();
         foreach (var left in predicates.M())
            foreach (var right in other.predicates.M()) {
               left.MergeInto(right, merged, context);
            }
         return new PredicateSet(merged, (disjunction||other.disjunction), context);
      }

      /// <summary>
      /// Pairs Or cannot combine keep both originals, a true pair returns a 1=1 set at once, false
      /// pairs are held back, and any other pair keeps its combined clause; the HashSet drops
      /// repeats as judged by FilterClause equality and does not keep input order.
      /// </summary>
      public PredicateSet Simplify(PredicateSet other) {
         FilterClause emptyClause = null;
         var kept = new HashSet<FilterClause>();
         var isDisjunction = this.disjunction || other.disjunction;

         foreach (var left in predicates.M()) {
            foreach (var right in other.predicates.M())  {
               var combined = left.Or(right, false, context);
               // If negations, keep the two original block
               if (combined == null) {
                  kept.Add(left);
                  kept.Add(right);
               } else if (combined.IsTrue()) {
                  // If it's a tautology on its own, return it
                  return new PredicateSet(false, "1=1", true, null, false, context);
               } else if (combined.IsFalse()) {
                  // If it's an empty single, we throw it away unless we never add any back in...
                  if (emptyClause == null)
                     emptyClause = combined;
               } else
                  kept.Add(combined);
            }
         }

         // The first false clause stands for the set only when nothing else survived, so the list
         // is empty only when one input had no clauses.
         ValueList<FilterClause> list = new ValueList<FilterClause>();
         if (kept.Count > 0) {
            foreach (var clause in kept)
               list.Add(clause);
         } else if (emptyClause != null)
            list.Add(emptyClause);

         return new PredicateSet(list, isDisjunction, context);
      }

      /// <summary>
      /// Negates each clause and folds left to right: for clauses a, b and c it merges not a with
      /// not b, carries merged.RX(0), then merges that with not c.
      /// </summary>
      public PredicateSet Normalize() {
         var current = this.predicates.RX(0).Negate(context);
         var merged = new ValueList<FilterClause>();
         for (int i = 1; i < this.predicates.lK(); i ++) {
            var next = this.predicates.RX(i).Negate(context);
            current.MergeInto(next, merged, context);
            // Only entry RX(0) of each MergeInto output goes on to the next round; clearing merged
            // makes that round start empty.
            current = merged.RX(0); merged.Clear();
         }
         return new PredicateSet(current, disjunction, context);
      }

      /// <summary>
      /// Folds every clause into one with Or(next, true, ...) while noting whether any clause
      /// IsFalse.
      /// </summary>
      public void Collapse() {
         var current = this.predicates.RX(0);
         bool hasEmpty = current.IsFalse();
         for (int i = 1; i < this.predicates.lK(); i ++) {
            var next = this.predicates.RX(i);
            hasEmpty = hasEmpty || next.IsFalse();
            current = current.Or(next, true, context);
         }
        
         // Clean up all the empty singles if we've got something better...
         if (hasEmpty && this.predicates.lK() > 1) {
            var list = new ValueList<FilterClause>();
            foreach (var clause in this.predicates.M())
               if (!clause.IsFalse()) list.Add(clause);
            // False clauses are removed only when there were two or more; result still comes from
            // folding all of them.
            this.predicates = list;
         }

         result = current;
         // If every clause was false the list is now empty, so the folded result is put back to
         // keep one clause.
         if (this.predicates.lK() == 0) this.predicates.Add(result);
      }
      public bool IsTrue() {
         return this.result.IsNull();
      }
      public bool IsFalse() {
         return this.result.IsFalse();
      }
      public bool HasMultiple() {
         return (this.predicates.lK() > 1);
      }
      public ValueList<FilterClause> GetPredicates() {
         return this.predicates;
      }

      public override string ToString() {
         return (result == null ? "Evaluation..." : result.GetCondition());
      }
   }
}
