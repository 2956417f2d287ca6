/*
 * Implements LEAST. Ld keeps a running value, starting from the first argument, and replaces it
 * with the next argument whenever the context comparer's LP holds for the pair under Jml.Greater.
 * Er builds the result column: it takes each argument's type code from gr().j(), or else from
 * gb().e(), and lets ResolveType choose one code.
 */
namespace ceo230G {
  sealed class dYJ: cn {
    public dYJ(): base("LEAST", -99, 1, -1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);

      // A single argument comes back as given, without the u check that later arguments get.
      if (args.Length == 1) {
        return args[0];
      }

      object least = args[0];
      Jlb comparer = context.ga();

      for (int i = 1; i < args.Length; i++) {
        object value = args[i];
        // Any later argument flagged by u makes the whole result null; args[0] itself is never
        // tested here.
        if (u(value)) {
          return null;
        }

        if (comparer.LP(least, value, Jml.Greater)) {
          least = value;
        }
      }

      return least;
    }


    public override JYJ Er(JYJ[] args) {
      int[] types = new int[args.Length];

      for (int i = 0; i < args.Length; i++) {
        if (args[i].gr() != null) {
          types[i] = args[i].gr().j();
        } else if (args[i].gb() != null) {
          types[i] = args[i].gb().e();
        }
      }

      int type = ResolveType(types);

      dUf column = new dUf(-1, "", "", "", "", Ed(), Ed(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);

      return new JYd(column, null);
    }

    /// <summary>
    /// Within the group 12, 7, 15, 8, 11, 10, the first code found in the order 7, 8, 15, 12, 11
    /// wins, so {12, 8} gives 8, while all-10 or empty input gives 16. Outside the group, codes
    /// that are all 6, all 5 or all 17 keep that code, and anything else gives 16, including an
    /// argument with neither gr nor gb, whose code stays 0.
    /// </summary>
    private static int ResolveType(int[] types) {
      if (AllInTypeGroup(types)) {
        foreach (int type in types) {
          if (type == 7) {
            return 7;
          }
        }
        foreach (int type in types) {
          if (type == 8) {
            return 8;
          }
        }
        foreach (int type in types) {
          if (type == 15) {
            return 15;
          }
        }
        foreach (int type in types) {
          if (type == 12) {
            return 12;
          }
        }
        foreach (int type in types) {
          if (type == 11) {
            return 11;
          }
        }
      } else {
        if (AllOfType(types, 6)) {
          return 6;
        }
        if (AllOfType(types, 5)) {
          return 5;
        }
        if (AllOfType(types, 17)) {
          return 17;
        }
        foreach (int type in types) {
          if (type == 16) {
            return 16;
          }
        }
      }
      return 16;
    }


    private static bool AllInTypeGroup(int[] types) {
      foreach (int i in types) {
        if (i != 12 && i != 7 && i != 15 && i != 8 && i != 11 && i != 10) {
          return false;
        }
      }
      return true;
    }


    private static bool AllOfType(int[] types, int type) {
      foreach (int i in types) {
        if (i != type) {
          return false;
        }
      }
      return true;
    }
  }
}
