using System.Collections.Generic;

namespace JiraConnector
{
  /// <summary>
  /// Responsible for a single where expression.
  /// </summary>
  internal class FilterGroup
  {
    private BatchList<LdB> terms;
    private LdB combined;
    private bool isOr;

    /// <summary>
    /// Constructs an instance with a single condition.
    /// </summary>
    public FilterGroup(bool flag, string text, bool? option, LdL expression) : this(flag, text, option, expression, false)
    {
    }

    /// <summary>
    /// Constructs an instance with a single condition.
    /// </summary>
    public FilterGroup(bool flag, string text, bool? option, LdL expression, bool isOr)
    {
      terms = new BatchList<LdB>();
      // A single condition starts with its fourth argument false.
      terms.Add(new LdB(flag, text, option, false, expression));
      this.isOr = isOr;
    }

    /// <summary>
    /// Constructs an instance from a list of conditions.
    /// </summary>
    /// <param name="terms">The expression list.</param>
    /// <param name="isOr">The flag of the group.</param>
    public FilterGroup(BatchList<LdB> terms, bool isOr)
    {
      this.terms = terms;
      this.isOr = isOr;
    }

    private FilterGroup(LdB term, bool isOr)
    {
      terms = new BatchList<LdB>();
      terms.Add(term);
      this.isOr = isOr;
    }


    public bool IsOr()
    {
      return isOr;
    }

    /// <summary>
    /// Combines each condition with each condition of the other group.
    /// </summary>
    /// <param name="other">The conditions to combine with.</param>
    /// <param name="context">The evaluation context.</param>
    public FilterGroup Intersect(FilterGroup other, IEvalContext context)
    {
      BatchList<LdB> result = new BatchList<LdB>();

      for (var i = 0; i < terms.IN(); i++)
      {
        LdB term = terms.Ik(i);
        for (var j = 0; j < other.terms.IN(); j++)
        {
          LdB otherTerm = other.terms.Ik(j);
          // Cross product: m terms by n terms give m×n merged terms; if either group is empty the
          // result is empty.
          LdB merged = term.S(otherTerm, context);
          result.Add(merged);
        }
      }

      // The result is an OR group if either input was one.
      FilterGroup group = new FilterGroup(result, isOr || other.isOr);
      return group;
    }

    /// <summary>
    /// Merges the conditions of both groups.
    /// </summary>
    /// <param name="other">The conditions to merge with.</param>
    /// <returns>The new conditions.</returns>
    public FilterGroup Union(FilterGroup other)
    {
      var merged = new HashSet<LdB>();
      foreach (var term in terms)
      {
        foreach (var otherTerm in other.terms)
        {
          LdB joined = term.K(otherTerm, false);
          // Terms that cannot be joined are both kept; the set drops repeated terms, assuming the
          // term type defines equality.
          if (joined == null)
          {
            merged.Add(term);
            merged.Add(otherTerm);
            continue;
          }

          merged.Add(joined);
        }
      }

      BatchList<LdB> result = new BatchList<LdB>();
      // Terms come out in the set's order, which need not be the input order.
      foreach (var term in merged)
      {
        result.Add(term);
      }

      FilterGroup group = new FilterGroup(result, isOr || other.isOr);
      return group;
    }

    /// <summary>
    /// Folds all the conditions into a single one.
    /// </summary>
    /// <param name="context">The evaluation context.</param>
    public FilterGroup Combine(IEvalContext context)
    {
      // Needs at least one term, or Ik(0) fails; every term goes through L() before it is
      // combined.
      LdB term = terms.Ik(0).L();
      for (var i = 1; i < terms.IN(); i++)
      {
        term = term.S(terms.Ik(i).L(), context);
      }

      FilterGroup group = new FilterGroup(term, isOr);

      return group;
    }


    /// <summary>
    /// Processes the conditions before executing it.
    /// </summary>
    public void Simplify()
    {
      LdB term = terms.Ik(0);

      for (var i = 1; i < terms.IN(); i++)
      {
        // Terms are folded left to right; IsEmpty and IsAll rely on this result, so Simplify must
        // run first.
        term = term.K(terms.Ik(i), true);
      }

      combined = term;
    }

    public bool IsEmpty()
    {
      bool result = combined.C();
      return result;
    }

    public bool IsAll()
    {
      bool result = combined.Y();
      return result;
    }

    /// <summary>
    /// Tells whether there is more than one condition.
    /// </summary>
    public bool HasMultipleTerms()
    {
      bool result = terms.IN() > 1;
      return result;
    }


    /// <summary>
    /// Provides the conditions.
    /// </summary>
    public BatchList<LdB> GetTerms()
    {
      BatchList<LdB> result = terms;
      return result;
    }


    public override string ToString()
    {
      // Simplify runs lazily here, but its result is not refreshed if the terms change later.
      if (combined == null)
      {
        Simplify();
      }

      var text = combined.Q();
      return text;
    }
  }
}
