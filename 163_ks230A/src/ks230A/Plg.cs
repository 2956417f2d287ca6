/*
 * Decides, for each request, how well the current driver can run a statement. MO must come first:
 * it stores the driver and turns its feature strings into the boolean flags below, which stay
 * false if it is never called. VS locks the instance, Validate clears the per-request fields, and
 * Vr walks the statement. Vr lowers the shared PCF status to Not or Non and records failing items
 * by kind in bqm and in y. For one eligible IN-list or PQu condition, a probe query is validated
 * through the driver to attach a formula message.
 */
using System;
using lwd;
namespace ks230A {
  // Base implementation of the SQL statement validator: checks a statement against the features the driver reports as supported
  internal class Plg: Plt {
    // these are driven by the driver metadata and turn the support level on & off on a driver by driver basis
    // true means the feature is supported

    // Aggregates
    protected bool bpz = false; // COUNT
    protected bool Y = false; // AVG
    protected bool j = false; // MAX
    protected bool A = false; // MIN
    protected bool X = false; // SUM
    protected bool bqa = false; // COUNT_DISTINCT
    protected bool h = false; // STDEV
    protected bool w = false; // STDEVP
    protected bool v = false; // VAR
    protected bool m = false; // VARP
    // Joins
    protected bool bqb = false; // LEFT/LEFT OUTER
    protected bool p = false; // RIGHT/RIGHT OUTER
    protected bool f = false; // FULL
    protected bool O = false; // INNER
    protected bool k = false; // CROSS JOIN 
    protected bool bqc = false; // NATURAL JOIN 
    protected bool bqd = false; // comma joins
    // Sub queries
    protected bool T = false; // Sub queries
    //
    protected bool r = false; // having
    protected bool bqe = false; // orderby
    protected bool c = false; // groupby
    // Limit (TOP) & Offset

    protected bool bqf = false; // Limit support 
    protected bool bqg = false; // Offset support 
    // Nested tables
    protected bool bqh = false;  // nested tables
    // Union

    protected bool bqi = false; // Union support
    /// <summary>
    /// Driver capability level - Full, Partial, NoFormula
    /// </summary>
    protected string B;

    protected bX bqj = null; // driver
    protected XFH e = null; // request being validated

    /// <summary>
    /// Per-request result, created by Validate and updated by Vr; a new one replaces it on each
    /// validation.
    /// </summary>
    private PCF diagnostic = null;
    protected PjN<object> y = null; // unsupported objects reported to the diagnostics provider

    /// <summary>
    /// Formula-to-message map for the last validation; it stays null until l adds a message.
    /// </summary>
    private Xjj<object, object> formulaMessages = null;
    public static string n = "Full"; // Everything is supported
    public static string K = "Partial"; // partial support
    public static string J = "NoFormula"; // no formula evaluation

    /// <summary>
    /// Placeholder item recorded under UnsupportedFormula in Partial mode when no entry of that
    /// kind exists yet.
    /// </summary>
    public static object bpx = new Object();

    public static object bpy = new Object();

    /// <summary>
    /// lock(this) serialises calls because Validate and Vr keep all per-request state in instance
    /// fields (e, diagnostic, y, bqm, formulas). A du driver's request is first passed through wj.R
    /// with driver.bX().
    /// </summary>
    public virtual Plz VS(XFH request) {
      Plz result;
      lock (this) {
        if (this.bqj is du) {
          du driver = (du)this.bqj;
          result = this.Validate(wj.R(request, driver.bX()));
        } else {
          result = this.Validate(request);
        }
      }
      return result;
    }
    /// <summary>
    /// Returns a fresh Non result without inspecting the request or the driver.
    /// </summary>
    public virtual Plz Vx(XFH request) {
      Plz result = new PCF(XFv.Non); // not validated
      return result;
    }

    /// <summary>
    /// Flags are read only here, so they keep the driver's features as of this call until MO is
    /// called again.
    /// </summary>
    public void MO(bX driver) {
      this.bqj = driver;
      this.LoadCapabilities();
    }
    public bX Vu() {
      bX driver = this.bqj;
      return driver;
    }

    /// <summary>
    /// Returns the map from the last validation, or null if no formula produced a message.
    /// </summary>
    public Xjj<object, object> C() {
      Xjj<object, object> messages = this.formulaMessages;
      return messages;
    }

    /// <summary>
    /// Severity follows the construct: union, Pdy, table and join failures set Non, while
    /// projection, formula, group by, having, order by, limit and offset failures set Not. Because
    /// PCF.U never replaces Non with Not, the worst outcome wins whatever the order.
    /// </summary>
    protected internal virtual Plz Vr(PdC statement) {
      if (statement is PdS) {
        PdS union = (PdS)statement;
        // The recursive calls share this.diagnostic, bqm and y, so failures in either leg land in
        // the same result, and their return values are not used.
        this.Vr(union.U()); // verify the union left leg
        this.Vr(union.a()); // verify the union right leg
        if (!this.P(union)) {
          this.diagnostic.U(XFv.Non);
          this.b(null, Pzg.UnsupportedUnion);
        }
      } else if (statement is Pdy) {
        this.diagnostic.U(XFv.Non);
        this.b(null, Pzg.UnsupportedOutboundUOE);
      }

      // Check projected columns
      Pow<Por> projections = statement.AN().F();
      try {
        while (projections.MoveNext()) {
          Por projection = projections.Current;
          if (!this.VM(projection)) {
            this.diagnostic.U(XFv.Not);
            this.b(projection, Pzg.UnsupportedProjection);
          }
        }
      } finally { if (projections != null) ((IDisposable)projections).Dispose(); }

      // Check tables
      if (statement is Pdu) {
        // A Pdu checks every table in R(); any other statement checks only its main table Af().
        Pow<PdM> tables = ((Pdu)statement).R().F();
        try {
          while (tables.MoveNext()) {
            PdM table = tables.Current;
            if (!this.b(table)) {
              this.diagnostic.U(XFv.Non);
              this.b(table, Pzg.UnsupportedTable);
            }
          }
        } finally { if (tables != null) ((IDisposable)tables).Dispose(); }
      } else {
        if (!this.b(statement.Af())) {
          this.diagnostic.U(XFv.Non);
          this.b(statement.Af(), Pzg.UnsupportedTable);
        }
      }

      // Check joins
      PoN<PNl> joins = statement.TI();
      if (joins != null) {
        Pow<PNl> joinItems = joins.F();
        try {
          while (joinItems.MoveNext()) {
            PNl join = joinItems.Current;
            if (!this.U(join)) {
              this.diagnostic.U(XFv.Non);
              this.b(join, Pzg.UnsupportedJoin);
            }
          }
        } finally { if (joinItems != null) ((IDisposable)joinItems).Dispose(); }
      }
      if (statement is Pdu) {
        // Example: three tables in R() with bqd false set Non and record the whole list once under
        // UnsupportedJoin.
        PoN<PdM> tableList = ((Pdu)statement).R();
        // Several tables in one Pdu form a comma join; the failure is recorded when the
        // comma-join flag is false.
        if (tableList != null && tableList.y() > 1 && !this.bqd) {
          this.diagnostic.U(XFv.Non);
          this.b(tableList, Pzg.UnsupportedJoin);
        }
      }

      // Formula validation
      if (statement.AY() != null) {
        // In Partial mode the status becomes Not even if VG passes. VG still runs so that
        // subqueries it rejects are recorded through d, and bpx is recorded unless an
        // UnsupportedFormula entry already exists, for example from a union leg.
        if (SH.EH(Plg.K, this.B)) {
          // Partial support: the formula is always reported
          this.diagnostic.U(XFv.Not);
          this.VG(statement.AY());
          if (!this.bqm.ContainsKey(Pzg.UnsupportedFormula)) {
            this.b(Plg.bpx, Pzg.UnsupportedFormula);
          }
        } else if (!this.VG(statement.AY())) {
          this.diagnostic.U(XFv.Not);
          this.b(null, Pzg.UnsupportedFormula);
        }

        // C collects IN-list and PQu conditions whose left side is a column; each then gets a
        // chance at a message from a(), which yields one only when exactly one such condition was
        // collected.
        this.formulas = new PjN<PQi>();
        this.C(statement.AY());
        for (int index = 0; index < this.formulas.AT(); index++) {
          PQi formula = this.formulas.Jw(index);
          // The cast holds because C only collects conditions whose X() is a PQt; a column without
          // a table falls back to the request's main table.
          PdM table = ((PQt)formula.X()).TL();
          if (table == null) table = this.e.b().X().Af();

          // A uu thrown while building the message is swallowed, so that formula simply gets no
          // message.
          try {
            object message = this.a(formula, table, formula.U());
            if (message != null) this.l(formula, message);
          } catch (uu) { }
        }
      }

      // Check group by
      if (statement.TA() != null) {
        Pow<Pot> groupItems = statement.TA().F();
        try {
          while (groupItems.MoveNext()) {
            Pot groupItem = groupItems.Current;
            if (!this.H(groupItem)) {
              this.diagnostic.U(XFv.Not);
              this.b(groupItem, Pzg.UnsupportedGroupBy);
            }
          }
        } finally { if (groupItems != null) ((IDisposable)groupItems).Dispose(); }
      }

      // Check having
      if ((statement is Pdu) && ((Pdu)statement).s() != null && !this.R(((Pdu)statement).s())) {
        this.diagnostic.U(XFv.Not);
        this.b(null, Pzg.UnsupportedHaving);
      }

      // Check order by
      if (statement.TV() != null) {
        Pow<PNt> orderItems = statement.TV().F();
        try {
          while (orderItems.MoveNext()) {
            PNt orderItem = orderItems.Current;
            if (!this.VV(orderItem)) {
              this.diagnostic.U(XFv.Not);
              this.b(orderItem, Pzg.UnsupportedOrderBy);
            }
          }
        } finally { if (orderItems != null) ((IDisposable)orderItems).Dispose(); }
      }
      if (statement.g() != null) {
        if (!this.VJ(statement.g())) {
          this.diagnostic.U(XFv.Not);
          this.b(statement.g(), Pzg.UnsupportedLimit);
        }
      }
      if (statement.l() != null) {
        Pot offset = statement.l();
        // Offset stays -1 when it is not a literal or cannot be read, so it is still checked;
        // OFFSET 0 always passes.
        int offsetValue = -1;
        if (offset.AB()) {
          Pdz value = offset.AZ();
          try { offsetValue = value.y(-1); } catch (Exception) { }
        }
        if (offsetValue != 0 && !this.q(offset)) {
          this.diagnostic.U(XFv.Not);
          this.b(statement.l(), Pzg.UnsupportedOffset);
        }
      }

      // Empty here; a subclass can add checks whose failures still reach the diagnostic before the
      // lists are copied into it.
      this.a(statement);

      // Unsupported items and the kind map are attached only on failure, while formula messages
      // are attached every time, even to a Val result.
      if (this.diagnostic.JV() == XFv.Not || this.diagnostic.JV() == XFv.Non) {
        this.diagnostic.k(this.y);
        this.diagnostic.b(this.bqm);
      }
      this.diagnostic.C(this.formulaMessages);
      Plz result = this.diagnostic;
      return result;

    }
    /// <summary>
    /// Maps the join type to its flag; any type not listed is unsupported.
    /// </summary>
    protected internal virtual bool U(PNl join) {
      bool supported;

      switch (join.W()) {
      case Pbw.Left:
        supported = this.bqb;
        break;
      case Pbw.Right:
        supported = this.p;
        break;
      case Pbw.Full:
        supported = this.f;
        break;
      case Pbw.Inner:
        supported = this.O;
        break;
      case Pbw.Cross:
        supported = this.k;
        break;
      case Pbw.Natural:
        supported = this.bqc;
        break;
      case Pbw.Comma:
        supported = this.bqd;
        break;
      default:
        supported = false;
        break;
      }
      return supported;

    }

    /// <summary>
    /// A PQw is rejected when its name matches a disabled aggregate, or when a driver table exists
    /// for the request and uQ(name, 2, null) finds nothing or an Xar, or when a nested PQw argument
    /// fails. Other arguments are not inspected. Example: COUNT(x) with bpz false returns false
    /// before any driver lookup.
    /// </summary>
    protected internal virtual bool VM(Por projection) {
      if (projection is PQw) {
        string name = projection.X();
        // COUNT_BIG shares the COUNT flag.
        if (!this.bpz && (SH.EH("COUNT", name) || SH.EH("COUNT_BIG", name))) { return false; }
        if (!this.Y && SH.EH("AVG", name)) { return false; }
        if (!this.j && SH.EH("MAX", name)) { return false; }
        if (!this.A && SH.EH("MIN", name)) { return false; }
        if (!this.X && SH.EH("SUM", name)) { return false; }
        if (!this.bqa && SH.EH("COUNT_DISTINCT", name)) { return false; }
        if (!this.h && SH.EH("STDEV", name)) { return false; }
        if (!this.w && SH.EH("STDEVP", name)) { return false; }
        if (!this.v && SH.EH("VAR", name)) { return false; }
        if (!this.m && SH.EH("VARP", name)) { return false; }
        if (this.bqj != null) {
          eN driverTable = this.bqj.xJ(this.e.b().l());
          if (driverTable != null) {
            dN function = null;
            // Any exception from the lookup counts as not found, so the projection is rejected.
            try { function = driverTable.uQ(projection.X(), 2, null); } catch (Exception) { function = null; }

            if ((function == null) || (function is Xar)) {
              return false;
            }
          }
        }

        Pow<Pot> arguments = ((PQw)projection).X().F();
        try {
          while (arguments.MoveNext()) {
            Pot argument = arguments.Current;
            if ((argument is PQw) && !this.VM((Por)argument)) {
              return false;
            }
          }
        } finally { if (arguments != null) ((IDisposable)arguments).Dispose(); }
        return true;
      } else if (projection is PdH) {
        return this.T; // subquery only supported if flag says so
      } else if (projection is PQt) {
        return true;
      } else if (projection is PQS) {
        // Scalar projections are allowed only when the driver is a du that enables them.
        return this.bqj is du && ((du)this.bqj).SL(Pzj.ScalarProjection, false);
      } else if (projection is PNd) {
        // A PNd projection is never supported.
        return false;
      }
      return false;
    }
    /// <summary>
    /// Nested tables fail unless bqh is set; tables where Ag() or Ad() is true, or whose y()
    /// satisfies Pde.m, always fail.
    /// </summary>
    protected internal virtual bool b(PdM table) {
      if (!this.bqh && table.Ak()) return false; // nested tables
      if (table.Ag()) return false;
      if (table.Ad()) return false;
      if (Pde.m(table.y())) return false;
      return true;
    }

    // formulas
    // Return: true;  means the expression is supported
    //         false; means the expression is NOT supported thus the main SQL should be rejected
    protected internal virtual bool VG(Pot expression) {
      // Recurses through PQC, where both sides must pass, and through PQy. PQv and PQu depend on
      // the subquery flag, and a failing PQu's inner select is recorded through d. A PQi is
      // checked side by side with W only in NoFormula mode or when subqueries are off; otherwise
      // it passes, as does any other expression.
      PQC binary;
      bool left, right;
      PQi condition;
      bool supported;

      if (expression is PQC) {
        binary = (PQC)expression; // an expression like a + b
        left = this.VG(binary.v());
        right = this.VG(binary.q());
        if (left && right) {
          supported = true;
        } else {
          supported = false;
        }
      } else if (expression is PQy) // prefix expression, look at the inner one
        supported = this.VG(((PQy)expression).W());
      else if (expression is PQv)
        supported = this.T;
      else if (expression is PQu) { // A nested select - supported if subqueries are supported
        // The inner select's main table may be nested only when bqh is set. Example: T true, bqh
        // false and Af().Ak() true give unsupported.
        supported = this.T && (this.bqh || !((PQu)expression).t().Af().Ak());
        if (!supported) {
          this.d(((PQu)expression).t());
        } else {
          supported = true;
        }
      } else if (expression is PQi) { // check the LHS & RHS of the condition
        if (SH.EH(Plg.J, this.B) || !this.T) {
          condition = (PQi)expression;
          left = this.W(condition.X());
          right = this.W(condition.k());
          if (left && right) {
            supported = true;
          } else {
            supported = false;
          }
        } else {
          supported = true;
        }

      } else {
        supported = true;
      }
      return supported;
    }

    /// <summary>
    /// Outside NoFormula mode a PQw passes unchecked. In NoFormula mode it must resolve in the
    /// driver table as in VM, and every argument must pass VG. A Pdk needs the subquery flag and is
    /// recorded through d when that flag is off; anything else passes.
    /// </summary>
    protected internal virtual bool W(Pot expression) {
      PQw function;
      eN driverTable;
      dN driverFunction;
      if ((expression is PQw) && (SH.EH(Plg.J, this.B))) {
        function = (PQw)expression;
        if (bqj != null) {
          driverTable = bqj.xJ(this.e.b().l());
          if (driverTable != null) {
            driverFunction = null;
            try { driverFunction = driverTable.uQ(((Por)function).X(), 2, null); } catch (Exception) { driverFunction = null; }

            if ((driverFunction == null) || (driverFunction is Xar)) {
              return false;
            }

          }
        }
        Pow<Pot> arguments = function.X().F();
        try {
          while (arguments.MoveNext()) {
            Pot argument = arguments.Current;
            if ((expression is PQw) && !this.VG(argument)) {
              return false;
            }
          }
        } finally { if (arguments != null) ((IDisposable)arguments).Dispose(); }
        return true;
      } else if (expression is Pdk) {
        if (!this.T) this.d(expression);
        return this.T;
      }
      return true;
    }

    /// <summary>
    /// Walks PQC and PQy into their operands; other expression types, including function arguments,
    /// are not searched.
    /// </summary>
    protected internal virtual void C(Pot expression) {
      PQC binary;
      PQy prefix;
      PQi condition;
      bool collect;

      if (expression is PQC) { // an expression like a + b
        binary = (PQC)(expression);
        this.C(binary.v());
        this.C(binary.q());
      } else if (expression is PQy) {
        prefix = (PQy)expression;
        this.C(prefix.W());
      } else if (expression is PQi) {
        condition = (PQi)expression;
        // The && binds first: the condition is collected when its left side is a PQt and it is
        // either an IN against a PQd or itself a PQu.
        collect = (condition.b() == Pbk.In && (condition.k() is PQd) || (expression is PQu)) && (condition.X() is PQt);
        if (collect) {
          this.formulas.Add(condition);
        }
      }
    }
    /// <summary>
    /// Returns a message only for a single collected formula whose column can be probed. It gives
    /// up when more than one formula was collected, when the driver sets DisableFormulaBackup, when
    /// an IN list has more than 10 values, or when l finds the formula unrecorded in y. Example: an
    /// IN with 11 values returns null. Any exception, including a failed bC cast of the driver, is
    /// rethrown wrapped in yN.
    /// </summary>
    protected internal virtual object a(PQi formula, PdM table, string columnName) {
      bool isList;
      gl metadata;
      Pzi column;
      Pdu probe;
      Plt validator;
      Plz result;
      try {
        if (formula.k() is PQd) {
          isList = true;
        } else {
          isList = false;
        }

        if (this.formulas.AT() > 1 || this.bqj.xG(Pzj.DisableFormulaBackup) != null || (isList && ((PQd)formula.k()).X().Length > 10) || this.l(formula)) return null;

        metadata = wj.y(this.bqj, table.X(), table.k(), table.y());
        column = metadata.k(columnName);
        // No message when the column is absent from the metadata, or when XQ() is false and SH.PP
        // holds for its Xn().
        if (!metadata.E(columnName) || !column.XQ() && SH.PP(column.Xn())) {
          return null;
        }

        probe = BuildProbeQuery(table, column);
        if (probe == null) return null;

        // The probe is validated by the validator that the driver's rc() returns. Only a Val
        // result produces a message: NFP for a PQu and NSF for an IN list.
        validator = ((bC)this.bqj).rc();
        result = validator.VS(new XFH(new PNz((PoS)probe), 1));
        if (result.JV() == XFv.Val) {
          if (formula is PQu) {
            return new Xdb(Xdb.lB.NFP);
          } else if (isList) {
            return new Xdb(Xdb.lB.NSF);
          }

        }
        return null;
      } catch (Exception ex) {
        throw new yN(ex);
      }
    }
    /// <summary>
    /// A null having is supported; otherwise the having flag must be on and the clause must pass
    /// VG.
    /// </summary>
    protected internal virtual bool R(PQl having) {
      bool supported;

      if (having != null) {
        if (!this.r) { // having is not supported
          supported = false;
        } else {
          supported = this.VG(having);
        }
      } else {
        supported = true;
      }
      return supported;

    }
    /// <summary>
    /// This check and the four after it return their flag without looking at the argument, so an
    /// override can inspect it.
    /// </summary>
    protected internal virtual bool VV(PNt orderItem) {
      bool supported = this.bqe;
      return supported;

    }
    protected internal virtual bool H(Pot groupItem) {
      bool supported = this.c;
      return supported;

    }
    protected internal virtual bool VJ(Pot limit) {
      bool supported = this.bqf;
      return supported;

    }
    protected internal virtual bool q(Pot offset) {
      bool supported = this.bqg;
      return supported;

    }
    protected internal virtual bool P(PdS union) {
      bool supported = this.bqi;
      return supported;

    }

    /// <summary>
    /// Only a du driver reports features; for any other driver every flag loaded through this stays
    /// false.
    /// </summary>
    protected internal virtual bool i(string feature) {
      bool supported;
      if (this.bqj is du) {
        supported = ((du)this.bqj).xT(feature);
      } else {
        supported = false;
      }
      return supported;

    }

    protected internal virtual string[] i() {
      string[] features = ks230A.d.c();
      return features;

    }


    /// <summary>
    /// Per-request map of failure kind to recorded items, replaced by Validate. A kind recorded
    /// with a null item maps to an empty list, so the key alone marks the failure.
    /// </summary>
    protected Xjj<Pzg, PjN<object>> bqm = new Xjj<Pzg, PjN<object>>();

    /// <summary>
    /// Creates the kind's list on first use; a non-null item is also passed to d, so it appears
    /// both here and in y.
    /// </summary>
    protected internal void b(object item, Pzg kind) {
      PjN<object> items;
      bool exists = this.bqm.ContainsKey(kind);
      if (!exists) {
        items = new PjN<object>();
        this.bqm.C(kind, items);
      } else {
        items = this.bqm.s(kind);
      }
      if (item != null) {
        items.Add(item);
        this.d(item);
      }
    }

    /// <summary>
    /// Record any information about unsupported constructs
    /// </summary>
    /// <param name="item">Any object that we want reported, currently this goes straight to the diagnostics provider</param>
    protected internal void d(object item) {
      // y is created lazily and reset to null by Validate; the same item can be added more than
      // once.
      bool missing = this.y == null;
      if (missing) {
        this.y = new PjN<object>();
      }
      this.y.Add(item);
    }
    /// <summary>
    /// Conditions gathered by C for the current statement; reset in Validate and again before each
    /// collection in Vr.
    /// </summary>
    private PjN<PQi> formulas = new PjN<PQi>();

    protected internal void l(object formula, object message) {
      // Created on the first message, so formulaMessages stays null when no formula produced one.
      bool missing = this.formulaMessages == null;
      if (missing) {
        this.formulaMessages = new Xjj<object, object>();
      }
      this.formulaMessages.C(formula, message);
    }

    /// <summary>
    /// Every per-request field is reset before checking, so nothing carries over between requests.
    /// Only requests with q() == 1 are examined; others, and queries without a statement, return a
    /// fresh Val result, and a missing table returns Non.
    /// </summary>
    private Plz Validate(XFH request) {
      this.e = request;
      this.diagnostic = new PCF(XFv.Val);
      this.y = null;
      this.bqm = new Xjj<Pzg, PjN<object>>();
      this.formulaMessages = null;
      this.formulas = new PjN<PQi>();

      PNz query;
      Plz result;

      if (request.q() == 1) {
        query = request.b();
        if (query.l() == null) {
          result = new PCF(XFv.Non); // not validated if the table is missing
        } else if (query.X() != null) {
          result = this.Vr(query.X());
        } else {
          result = new PCF(XFv.Val);
        }
      } else {
        result = new PCF(XFv.Val);
      }
      return result;

    }
    private void LoadCapabilities() {
      // The aggs feature enables every aggregate except COUNT_DISTINCT, which needs countdistinct.
      // The joins feature enables all join types, while outerjoins enables only left and right.
      bool aggregates = i("aggs");
      this.bpz = aggregates || i("count");
      this.Y = aggregates || i("avg");
      this.j = aggregates || i("max");
      this.A = aggregates || i("min");
      this.X = aggregates || i("sum");
      this.bqa = i("countdistinct");
      this.h = aggregates || i("stdev");
      this.w = aggregates || i("stdevp");
      this.v = aggregates || i("var");
      this.m = aggregates || i("varp");

      bool joins = i("joins");
      bool outerJoins = i("outerjoins");
      this.bqb = joins || outerJoins || i("leftjoins");
      this.p = joins || outerJoins || i("rightjoins");
      this.f = joins || i("fulljoins");
      this.O = joins || i("innerjoins");
      this.k = joins || i("crossjoins");
      this.bqc = joins || i("natualjoins");
      this.bqd = joins || i("commajoins");
      this.T = i("subqueries");
      this.bqi = i("union");
      this.r = i("having");
      this.bqe = i("orderby");
      this.c = i("groupby");
      this.bqf = i("limit");
      this.bqg = i("offset");
      this.bqh = i("nestedtables");
      // support level - driver based
      if (this.bqj is du) {
        // K is passed as the fallback argument, both to the du driver and to lar.D.
        this.B = ((du)this.bqj).uB(Pzj.FormulaSupportLevel, K);
      } else {
        this.B = lar.D.X(Pzj.FormulaSupportLevel, K);
      }
    }

    protected internal virtual void a(PdC statement) {
    }
    /// <summary>
    /// Returns false as soon as any item in y refers to the formula or its right side, and true
    /// otherwise, including when y is null; a() skips the probe when this returns true.
    /// </summary>
    protected internal bool l(PQi formula) {
      bool notReported = true;
      if (this.y != null) {
        lXr<object> items = this.y.n();
        try {
          while (items.MoveNext()) {
            if (this.References(items.Current, formula)) {
              notReported = false;
              break;
            }
          }
        } finally { if (items != null) ((IDisposable)items).Dispose(); }
      }
      return notReported;

    }
    private bool References(object item, PQi formula) {
      bool found;

      // Descends through PQC and PQy and compares the rest by reference, so an equal but separate
      // object does not match.
      if (item is PQC) {
        found = this.References(((PQC)item).v(), formula) || this.References(((PQC)item).q(), formula);
      } else if (item is PQy) {
        found = this.References(((PQy)item).W(), formula);
      } else {
        found = ((object)formula == item || (object)formula.k() == item);
      }

      return found;

    }
    /// <summary>
    /// Builds a Pdu selecting the column with a column = literal condition, where the literal
    /// depends on the column type. Type 16 gives the string X, types accepted by Puz.j give the
    /// number 1, and type 9 gives the string from SH.n(). Any other type returns null, so a() gives
    /// no message.
    /// </summary>
    private static Pdu BuildProbeQuery(PdM table, Pzi column) {
      PoN<Por> projections = new PoN<Por>();

      PQt columnRef = new PQt(table, column.i());
      projections.Add(columnRef);

      PwF literal;
      int type = column.U();
      if (type == 16) {
        literal = new PwF(PwP.String, "X");
      } else if (Puz.j(type)) {
        literal = new PwF(PwP.Number, "1");
      } else if (type == 9) {
        literal = new PwF(PwP.String, SH.n());
      } else return null;

      PQi condition = new PQi(columnRef, Pbk.Equal, literal);
      Pdu query = new Pdu(projections, null, condition, null, null, false, table, null, false, null, null, false, null);
      return query;

    }
  }
}
