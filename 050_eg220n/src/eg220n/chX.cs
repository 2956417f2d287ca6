/*
 * Walks a SQL-like statement tree and returns rewritten nodes, and subclasses override it per node
 * type. The expression-level JI overloads return the same instance when nothing changed and a new
 * node when a child changed, so every caller detects a change by comparing references. The
 * statement-level helpers instead write changes back through setters and return a flag. JJ(EnZ) is
 * the entry point for a statement: it saves the current statement duq and clause marker dup on the
 * dur stack, dispatches by statement type, and restores both afterwards, so nested statements
 * reached from expressions leave the outer context intact.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace eg220n {
internal abstract class chX {
  /// <summary>
  /// Clause marker: each statement helper sets it before visiting a clause, so overrides can tell
  /// which part of the statement a node came from.
  /// </summary>
  protected EnK dup = EnK.bxT;
  protected chX() { }

  public virtual bool JJ(ERD a) {
    bool ret = this.JJ(a.R());
    return ret;
  }

  protected virtual EIn JI(EIn a) {
    EIn ret = a;
    return ret;
  }
  /// <summary>
  /// Handles three shapes: an EoX by its column list, any item with a PI() table by translating
  /// that table, and an ERf by its Pm() expression. Any other item, or one left unchanged, is
  /// returned as a.
  /// </summary>
  protected virtual EIJ JI(EIJ a) {
    if (a is EoX) {
      // Translate Columns of Union
      EoX t = (EoX)a;
      IEnumerable<EID> cols = t.Y();
      var newCols = new EIT<EID>();
      bool changed = false;
      foreach (var col in cols) {
        var _col = JI(col);
        if (_col != col) {
          changed = true;
        }
        newCols.Add(_col);
      }
      if (changed) {
        var ret = new EoX(((EIJ)t).K(), t.V(), newCols, t.PT(), t.K());
        return ret;
      }
    } else if (a.PI() != null) {
      // Translate Table
      var t = a.PI();
      var newT = JI(t);
      if (t != newT) {
        var ret = new Eow(a.K(), newT);
        return ret;
      }
    } else if (a is ERf) {
      // Translate Subquery
      var t = (ERf)a;
      var s = t.Pm();
      var newS = JI(s);
      if (s != newS) {
        // The V() value is carried over only when PT() is true.
        if (t.PT()) {
          var ret = new ERf(t.V(), (ERX)newS);
          return ret;
        } else {
          var ret = new ERf((ERX)newS);
          return ret;
        }
      }
    }
    return a;
  }
  protected virtual Eqc JI(Eqc a) {
    var exps = a.N();
    var newexps = new EIT<EID>();
    bool changed = false;
    foreach (var exp in exps) {
      var newexp = JI(exp);
      if (newexp != exp) {
        changed = true;
      }
      newexps.Add(newexp);
    }
    // Stays null when a.t() is null, and that null is passed on to the rebuilt Eqc.
    EIT<EID> newIntos = null;
    if (a.t() != null) {
      var intos = a.t();
      newIntos = new EIT<EID>();
      foreach (var into in intos) {
        var newinto = JI(into);
        if (newinto != into) {
          changed = true;
        }
        newIntos.Add(newinto);
      }
    }
    if (changed) {
      var newq = new Eqc(a.L(), a.K(), newexps, newIntos);
      return newq;
    }
    return a;
  }
  protected virtual ERZ JI(ERZ a) {
    if (a == null) return a;
    // JJ works in place on a.t(); its flag is not used and does not cause a rebuild here.
    if (a.a()) {
      JJ(a.t());
    }
    // Each step rebuilds from the a left by the previous step, so several changes add up in the
    // returned ERZ.
    if (a.Z()) {
      var unit = a.j();
      var newu = JI(unit);
      if (unit != newu) {
        a = new ERZ(a.e(), a.V(), a.x(), a.i(), a.L(), newu, a.t(), a.O(), a.f(), a.Y());
      }
    }
    if (a.VG()) {
      var unit = a.L();
      var newu = JI(unit);
      if (unit != newu) {
        a = new ERZ(a.e(), a.V(), a.x(), a.i(), newu, a.j(), a.t(), a.O(), a.f(), a.Y());
      }
    }
    if (a.O() != null) {
      var q = a.O();
      var newq = JI(q);
      if (q != newq) {
        a = new ERZ(a.e(), a.V(), a.x(), a.i(), a.L(), a.j(), a.t(), newq, a.f(), a.Y());
      }
    }
    return a;
  }
  protected virtual Eoo JI(Eoo a) {
    var s = a.s();
    var news = JI(s);
    var t = a.R();
    var newt = JI(t);
    Eoo ret;
    if (s != news || t != newt) {
      ret = new Eoo(a.g(), newt, news, a.x(), a.U());
    } else {
      ret = a;
    }
    return ret;
  }
  /// <summary>
  /// EIJ and EIq are sent to their own overloads. An ERG has JJ run in place on its i() part, and a
  /// itself is returned.
  /// </summary>
  protected virtual EID JI(EID a) {
    if (a is EIJ) {
      return this.JI((EIJ)a);
    } else if (a is EIq) {
      return this.JI((EIq)a);
    } else if (a is ERX) {
      var fn = (ERX)a;
      var lexp = JI(fn.x());
      var rexp = JI(fn.U());
      if (lexp != fn.x() || rexp != fn.U()) {
        var ret = new ERX(fn.K(), lexp, rexp);
        return ret;
      }
    } else if (a is Eof) {
      var ar = (Eof)a;
      EID[] args = new EID[ar.H().Length];
      int index = 0;
      bool changed = false;
      foreach (var arg in ar.H()) {
        var newarg = JI(arg);
        if (newarg != arg) {
          changed = true;
        }
        args[index++] = newarg;
      }
      if (changed) {
        var ret = new Eof(args);
        return ret;
      }
    } else if (a is EoJ) {
      var c = (EoJ)a;
      var q = c.M();
      var newq = JI(q);
      if (q != newq) {
        var ret = new EoJ(c.g(), newq, c.R(), c.B());
        return ret;
      }
    } else if (a is ERG) {
      JJ(((ERG)a).i());
    }
    return a;
  }
  protected virtual ERw JI(ERw a) {
    if (null == a) return a;
    var exp = a.M();
    var newExp = JI(exp);
    if (exp != newExp) {
      return new ERw(newExp, a.U(), a.c(), a.Y());
    } else {
      return a;
    }
  }
  /// <summary>
  /// A null result from a child means that child was removed, and each shape below handles this in
  /// its own way.
  /// </summary>
  protected virtual EIq JI(EIq a) {
    if (a is EIl) {
      var exp = (EIl)a;
      var newLexp = JI(exp.N());
      var newRExp = JI(exp.Y());
      // If one side of an EIl is removed, the other side is returned alone when it is an EIq, and
      // null otherwise; removing the left of A op B yields B.
      if (newLexp == null) {
        if (newRExp is EIq) {
          return (EIq)newRExp;
        } else {
          return null;
        }
      } else if (newRExp == null) {
        if (newLexp is EIq) {
          return (EIq)newLexp;
        } else {
          return null;
        }
      } else if (exp.N() != newLexp || exp.Y() != newRExp) {
        return new EIl(newLexp, exp.c(), newRExp);
      }
    } else if (a is EIy) {
      var c = (EIy)a;
      var newQ = JI(c.V());
      if (newQ == null) {
        return null;
      } else if (newQ != c.V()) {
        return new EIy(newQ);
      }
    } else if (a is EIV) {
      var c = (EIV)a;
      var newLexp = JI(((EIu)c).e());
      if (newLexp == null) {
        throw new Exception(EVb.e("Deleting the left or right expression of SqlCondition is not supported."));
      }
      // JJ runs in place on c.e(), and a reported change forces a rebuild even when the left is
      // the same instance.
      bool b = JJ(c.e());
      if (b || newLexp != ((EIu)c).e()) {
        return new EIV(newLexp, c.e(), c.D(), c.j());
      }
    } else if (a is EIm) {
      var c = (EIm)a;
      bool b = JJ(c.g());
      if (b) {
        return new EIm(c.g());
      }
    } else if (a is EIu) {
      var c = (EIu)a;
      // SET conditions are returned without visiting any child.
      if (c.j() == Enc.SET) {
        return a;
      }
      var newLexp = JI(c.e());
      if (c.s() == null) {
        if (newLexp == null) {
          throw new Exception(EVb.e("Deleting the left or right expression of SqlCondition is not supported."));
        }
        if (newLexp != c.e()) {
          return new EIu(newLexp, c.j(), c.g(), null, c.x());
        }
      } else {
        var midExp = JI(c.s());
        var rightExp = JI(c.x());
        // Removing the left or middle expression throws, while a null right expression is accepted
        // and stored.
        if (newLexp == null || midExp == null) {
          throw new Exception(EVb.e("Deleting the left or right expression of SqlCondition is not supported."));
        }
        if (newLexp != c.e() || midExp != c.s() || rightExp != c.x()) {
          return new EIu(newLexp, c.j(), c.g(), midExp, rightExp);
        }
      }
    }
    return a;
  }

  /// <summary>
  /// Sends each element through Q by runtime type and drops elements that come back null, which is
  /// how a rewrite deletes list entries: [a, b, c] with b mapped to null gives the new list [a, c].
  /// The original list is returned when every element kept its identity.
  /// </summary>
  protected virtual EIT<C> JI<C>(EIT<C> a)where C : class {
    EIT<C> newc = new EIT<C>();
    bool changed = false;
    foreach (C cl in a) {
      C c = this.Q<C>(cl);
      if (cl != c) {
        changed = true;
      }
      if (c != null) {
        newc.Add(c);
      }
    }
    EIT<C> ret = changed ? newc : a;
    return ret;
  }

  /// <summary>
  /// For select-like statements, an ERm gets its Xz list, tables, Pk part, item list and i() part
  /// visited, and an ERV visits both of its sides as statements. Every ERR then has its sorts and
  /// its N() and B() conditions visited.
  /// </summary>
  private bool i(ERR a) {
    bool changeFlag = false;
    if (a is ERm) {
      ERm p = (ERm)a;
      if (K(a)) {
        changeFlag = true;
      }
      if (N(a)) {
        changeFlag = true;
      }
      if (R(a)) {
        changeFlag = true;
      }
      dup = EnK.bxX;
      // p.c receives the new items together with the current Pb().
      EIT<EID> newItems = this.JI<EID>(p.Ph());
      if (newItems != p.Ph()) {
        p.c(newItems, p.Pb());
        changeFlag = true;
      }
      dup = EnK.bxY;
      var newD = this.JI(p.i());
      if (newD != p.i()) {
        p.f(newD);
        changeFlag = true;
      }
    } else if (a is ERV) {
      ERV p = (ERV)a;
      var L = p.L();
      var R = p.w();
      bool flagL = this.JJ(L);
      bool flagR = this.JJ(R);
      if (flagL || flagR) {
        changeFlag = true;
      }
    }
    dup = EnK.bxZ;
    EIT<ERw> newSorts = this.JI<ERw>(a.Pv());
    if (newSorts != a.Pv()) {
      a.vF(newSorts);
      changeFlag = true;
    }
    if (a.N() != null) {
      var newCrit = this.JI(a.N());
      if (newCrit != a.N()) {
        a.V(newCrit);
        changeFlag = true;
      }
    }
    if (a.B() != null) {
      var newCrit = this.JI(a.B());
      if (newCrit != a.B()) {
        a.w(newCrit);
        changeFlag = true;
      }
    }
    return changeFlag;
  }
  /// <summary>
  /// Fallback for statements that are neither ERR nor one of the types c handles. It visits, in
  /// order, the Xz list, the value rows of an EoD, the table, the Pk part and any inner statement.
  /// </summary>
  protected virtual bool H(EnZ a) {
    bool changeFlag = false;
    if (this.K(a)) {
      changeFlag = true;
    }
    if (a is EoD) {
      var p = a.Xz();
      // Value rows are rewritten whether or not the statement has a table list.
      if (B((EoD)a)) {
        changeFlag = true;
      }
    }
    if (N(a)) {
      changeFlag = true;
    }
    if (R(a)) {
      changeFlag = true;
    }
    if (j(a)) {
      changeFlag = true;
    }
    return changeFlag;
  }
  /// <summary>
  /// EoK and EIK have their tables visited and then their EIn lists. An EIK whose B() is an Enu
  /// instead has its single c() value translated and written back with vy. Other statement types
  /// return false.
  /// </summary>
  private bool c(EnZ a) {
    bool changeFlag = false;
    if (a is EoK) {
      if (N(a)) {
        changeFlag = true;
      }
      EoK stmopt = (EoK)a;
      var colVars = stmopt.M();
      var newColVars = this.JI<EIn>(colVars);
      if (newColVars != colVars) {
        stmopt.i(newColVars);
        changeFlag = true;
      }
    } else if (a is EIK) {
      if (N(a)) {
        changeFlag = true;
      }
      EIK stmet = (EIK)a;
      var col = stmet.B();
      if (col is Enu) {
        var d = (Enu)col;
        var value = d.c();
        var newValue = JI(value);
        if (newValue != value) {
          d.vy(newValue);
          changeFlag = true;
        }
      } else {
        var colVars = col.B();
        var newColVars = this.JI<EIn>(colVars);
        if (newColVars != colVars) {
          col.p(newColVars);
          changeFlag = true;
        }
      }
    }
    return changeFlag;
  }

  private bool K(EnZ a) {
    bool changeFlag = false;
    dup = EnK.bxU;
    var stmts = a.Xz();
    var newStmts = this.JI<EIJ>(stmts);
    if (newStmts != stmts) {
      a.vy(newStmts);
      changeFlag = true;
    }
    return changeFlag;
  }
  private bool B(EoD a) {
    bool changeFlag = false;
    dup = EnK.bxR;
    EIT<EqJ> values = a.c();
    // Cells are changed in place in each row, and values is kept in step: a replaced EqJ is
    // swapped for its replacement, or removed when the replacement is not an EqJ.
    EIT<EID[]> rows = a.O();
    if (rows != null) {
      for (int i = 0; i < rows.M(); i++) {
        EID[] row = rows.w(i);
        for (int j = 0; j < row.Length; j++) {
          EID exp = row[j];
          EID newexp = this.JI(exp);
          if (exp != newexp) {
            changeFlag = true;
            if (values != null && exp is EqJ) {
              int expIndex = values.IndexOf((EqJ)exp);
              if (expIndex > -1) {
                if (newexp is EqJ) {
                  values.K(expIndex, (EqJ)newexp);
                } else {
                  values.RemoveAt(expIndex);
                }
              }
            }
            row[j] = newexp;
          }
        }
      }
      // rows is written back only once some cell has changed.
      if (changeFlag) {
        a.B(rows);
      }
    }
    return changeFlag;

  }
  private bool R(EnZ a) {
    bool changeFlag = false;
    dup = EnK.bxW;
    var newDistAgg = this.JI(a.Pk());
    if (newDistAgg != a.Pk()) {
      a.vq(newDistAgg);
      changeFlag = true;
    }
    return changeFlag;
  }
  /// <summary>
  /// ERm statements carry a table list; other statements have only a single XG() table, which is
  /// visited when present.
  /// </summary>
  protected bool N(EnZ a) {
    bool changeFlag = false;
    dup = EnK.bxV;
    if (a is ERm) {
      ERm p = (ERm)a;
      var tables = p.p();
      var newTables = this.JI<ERZ>(tables);
      if (newTables != p.p()) {
        p.a(newTables);
        changeFlag = true;
      }
    } else if (a.XG() != null) {
      var table = this.JI(a.XG());
      if (table != a.XG()) {
        a.vC(table);
        changeFlag = true;
      }
    }
    return changeFlag;
  }
  /// <summary>
  /// The first of Eoh, EqP or Eob that has a non-null inner statement is visited as a nested
  /// statement; otherwise the result is false.
  /// </summary>
  private bool j(EnZ a) {
    dup = EnK.bxQ;
    if (a is Eoh && ((Eoh)a).e() != null) {
      return this.JJ(((Eoh)a).e());
    } else if (a is EqP && ((EqP)a).p() != null) {
      return this.JJ(((EqP)a).p());
    } else if (a is Eob && ((Eob)a).L() != null) {
      return this.JJ(((Eob)a).L());
    }
    return false;
  }
  /// <summary>
  /// Pushes the caller's duq and dup so that a nested call restores them on return; without the
  /// pop, the outer statement would carry on with the inner statement and its clause marker.
  /// </summary>
  protected virtual bool JJ(EnZ a) {
    bool changeFlag = false;
    dur.w(new ERa(duq, dup));
    duq = a;
    if (a is ERR) {
      changeFlag = i((ERR)a);
    } else if (a is EoK || a is EIK|| a is Eoc || a is EIc) {
      changeFlag = this.c(a);
    } else {
      changeFlag = H(a);
    }
    var _ret = dur.K();
    dup = _ret.D;
    duq = _ret.n;
    return changeFlag;
  }
  /// <summary>
  /// Chooses the JI overload from the runtime type of a; EIJ is tested before EID because JI(EID)
  /// treats EIJ as one of its cases. Other types come back unchanged.
  /// </summary>
  protected T Q<T> (T a)where T : class {
    if (a is EIJ) {
      return (T)(object)this.JI((EIJ)(object)a);
    } else if (a is ERZ) {
      return (T)(object)this.JI((ERZ)(object)a);
    } else if (a is EID) {
      return (T)(object)this.JI((EID)(object)a);
    } else if (a is ERw) {
      return (T)(object)this.JI((ERw)(object)a);
    } else if (a is EIn) {
      return (T)(object)this.JI((EIn)(object)a);
    } else {
      return a;
    }
  }
  /// <summary>
  /// Saved statement and clause-marker pairs of the enclosing statements, pushed and popped by
  /// JJ(EnZ).
  /// </summary>
  protected bZV<ERa> dur = new bZV<ERa>();
  /// <summary>
  /// The statement being visited, set by JJ(EnZ) and restored to the enclosing statement on return.
  /// </summary>
  protected EnZ duq = null;
}
}
