using System;

namespace dbo200c {
  internal class Tco {
    public static NSL I(NSL a) {
      try {
        return Simplify(a);
      }
      catch (Exception) {
        return a;
      }
    }

    static private NSL Simplify(NSL statement) {
      if (!(statement is NSc select)) return statement; //only process select queries
      if (select.jK() != null && select.jK().E() > 0) return select; //select with group by clause will contains aggregate functions
      //check whether contains plan any aggregate functions
      foreach (NPY column in select.UN().o()) {
        if (IsAggregateFunction(column)) return select;
      }
      //check whether returns aggregate only
      NPZ comparison;
      { NPc condition = select.o(); if (condition == null || !(condition is NPZ)) return select; comparison = (NPZ)condition; }
      bool rowsExist = false;
      NPe left = comparison.H(), right = comparison.k();
      // The two orders mirror each other: a row count on the left needs operator 3, and on the
      // right operator 5; any other operator keeps the query unchanged.
      if (IsRowCount(left) && IsZero(right)) rowsExist = comparison.n() == (NDD)3;
      else if (IsZero(left) && IsRowCount(right)) rowsExist = comparison.n() == (NDD)5;
      if (!rowsExist) return select;
      //remove from clause
      select.r(true);
      select.I(null);
      return select;
    }

    static private bool IsAggregateFunction(NPe expression) {
      if (!(expression is NxI)) return false;
      NxI function = (NxI)expression;
      string name = function.E().ToUpper();

      return
        name.Equals("ANY_VALUE") ||
        name.Equals("ARRAY_AGG") ||
        name.Equals("ARRAY_CONCAT_AGG") ||
        name.Equals("AVG") ||
        name.Equals("BIT_AND") ||
        name.Equals("BIT_OR") ||
        name.Equals("BIT_XOR") ||
        name.Equals("COUNT") ||
        name.Equals("COUNTIF") ||
        name.Equals("LOGICAL_AND") ||
        name.Equals("LOGICAL_OR") ||
        name.Equals("MIN") ||
        name.Equals("MAX") ||
        name.Equals("STRING_AGG") ||
        name.Equals("SUM");
    }

    /// <summary>
    /// True only for a literal of value type 4 whose value is 0.
    /// </summary>
    static private bool IsZero(NPe expression) {
      if (!expression.jA()) return false;
      NIv value = expression.jB();
      if (value.d() != (NIw)4) return false;
      return value.k(0) == 0;
    }

    /// <summary>
    /// Matches SUM with a single literal argument equal to 1. It also matches COUNT with one
    /// argument that is * or a literal not of value type 1; COUNT of a function call is rejected.
    /// </summary>
    static private bool IsRowCount(NPe expression) {
      if (!(expression is NxI)) return false;
      NxI function = (NxI)expression;
      string name = function.E().ToUpper();
      NPv<NPe> arguments = function.F();
      if (name.Equals("SUM") && arguments.E() == 1) {
        NPe argument = arguments.u(0); return argument.jA() && argument.jB().k(0) == 1;
      }
      else if (name.Equals("COUNT") && arguments.E() == 1) {
        NPe argument = arguments.u(0);
        if (argument is NxI) return false; if (argument is NIJ) return true; //* in count(*)
        if (argument.jA() == false) return false;
        NIv value = argument.jB();
        return value.d() != (NIw)1;
      }
      else return false;
    }
  }
}
