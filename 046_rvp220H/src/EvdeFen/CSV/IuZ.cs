/*
 * Keeps a list of Ion entries that filters on insertion. When appliesgloballytoarchived is set,
 * entries for which y() holds are kept only if they match no exclude pattern and do match the
 * include patterns. All other entries are added without a check. Iol holds one pattern: either a
 * date test (Q true) on a CreatedDate or ModifiedDate field with a comparison and an SFP value, or
 * a name pattern in P.
 */
using System;

namespace EvdeFen.CSV {
  internal class IuZ : eKe<Ion> {
    private readonly eKe<Iol> includepatterns;
    private readonly eKe<Iol> excludepatterns;
    private readonly bool appliesgloballytoarchived;

    public IuZ(eKe<Iol> includepatterns, eKe<Iol> excludepatterns, bool appliesgloballytoarchived) {
      this.includepatterns = includepatterns;
      this.excludepatterns = excludepatterns;
      this.appliesgloballytoarchived = appliesgloballytoarchived;
    }

    public override void Add(Ion entry) {
      // An empty or null include list makes Matches return false, so every flagged entry is then
      // dropped. An empty exclude list excludes nothing.
      if (this.appliesgloballytoarchived && entry.y()) {
        if (!this.Matches(entry, this.excludepatterns) && this.Matches(entry, this.includepatterns))
          base.Add(entry);
      }
      else {
        base.Add(entry);
      }
    }

    /// <summary>
    /// Each element goes through Add, so bulk additions get the same filter; an empty list is
    /// skipped.
    /// </summary>
    public void e(eKe<Ion> entries) {
      if (entries.Gs() > 0) {
        ICM<Ion> enumer = entries.l();
        try {
          while (enumer.MoveNext()) {
            Ion entry = enumer.get_Current();
            this.Add(entry);
          }
        }
        finally {
          if (enumer != null) {
            ((IDisposable)enumer).Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Date patterns must all pass: any failing test returns false at once, and a missing date (-1)
    /// or another field name skips the test. Name patterns are OR-ed, and their result counts only
    /// if at least one exists; a list of passing date patterns alone returns true.
    /// </summary>
    private bool Matches(Ion entry, eKe<Iol> exIncPatterns) {
      if (exIncPatterns != null && exIncPatterns.Gs() != 0) {
        bool included = true;
        bool matches = false;
        bool includeAllExtension = false;
        ICM<Iol> enumer = exIncPatterns.l();
        try {
          while (enumer.MoveNext()) {
            Iol exIncPattern = enumer.get_Current();
            if (exIncPattern.Q) {
              SFP valuetomatch = null;
              if (exIncPattern.ghh.StartsWith("CreatedDate") && entry.e() != -1L)
                valuetomatch = SFP.q(entry.e(), true);
              else if (exIncPattern.ghh.StartsWith("ModifiedDate") && entry.I() != -1L)
                valuetomatch = SFP.q(entry.I(), true);

              if (valuetomatch != null) {
                egY comparison = exIncPattern.ghg;
                SFP comparevalue = (SFP)exIncPattern.P;
                if (comparison == egY.GREATER_THAN_EQUAL_TO) {
                  included = valuetomatch.EE(comparevalue) >= 0;
                }
                else if (comparison == egY.GREATER_THAN) {
                  included = valuetomatch.EE(comparevalue) == 1;
                }
                else if (comparison == egY.LESS_THAN) {
                  included = valuetomatch.EE(comparevalue) < 0;
                }
                else if (comparison == egY.LESS_THAN_EQUAL_TO) {
                  included = valuetomatch.EE(comparevalue) <= 0;
                }
                if (!included)
                  return false;
              }
            }
            else {
              includeAllExtension = true;
              String pattern = (string)exIncPattern.P;
              // Once a name pattern matches, later name patterns are skipped, but later date
              // patterns still run.
              if (matches)
                continue;
              // NOEXT matches names with no dot, such as "README" but not "a.csv".
              if (ShP.yW(pattern, "NOEXT"))
                matches = entry.S().IndexOf('.') == -1;

              matches = matches || ShP.bW(pattern, entry.S());
              String starFilter = pattern;

              // Bare extensions become wildcards: "csv" and ".csv" both give "*.csv", and "*x" is
              // unchanged. The raw and widened forms are both tried with ShP.bW.
              if (starFilter != null && starFilter.Length > 0) {
                char char0 = starFilter[0];
                if (char0 == '.') {
                  starFilter = "*" + starFilter;
                }
                else if (char0 != '*') {
                  starFilter = "*." + starFilter;
                }
              }

              matches = matches || ShP.bW(starFilter, entry.S());
            }
          }
        }
        finally {
          if (enumer != null) {
            ((IDisposable)enumer).Dispose();
          }
        }
        return (includeAllExtension) ? matches : true;
      }
      else {
        return false;
      }
    }
  }

  /// <summary>
  /// P must be an SFP when Q is true and a string otherwise, because Matches casts it that way.
  /// </summary>
  internal class Iol {
    public bool Q = false;
    public Object P = null;
    public egY ghg = egY.NONE;
    public String ghh = null;
  }
}
