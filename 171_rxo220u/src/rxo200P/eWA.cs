/*
 * Keeps sheets of cells, defined names and chart names, and recalculates the cells that are marked
 * dirty. Edits made through e, B, r and A create or clear cells and queue affected cells in
 * dirtyCells. t(bool) then has o parse any pending formula text, evaluates each queued cell
 * through bM.l and empties the queue. Row and column inserts and deletes (l, t, B, n) queue the
 * affected formulas in pendingCells, detach them and rebuild them in RebuildReferences, and only
 * then re-key the cells in the sheet. The flags ehp and C record whether pending text is parsed
 * and whether the last pass finished, and D makes text edits, clears and shifts end with t(false).
 */
using System;
namespace rxo200P
{
  using System.Collections.Generic;
  internal sealed class eWA
  {
    /// <summary>
    /// Built with this engine as owner and rebuilt by F(); c(string,int) and bM.U() use it to turn
    /// text into expressions.
    /// </summary>
    private eBj parser;
    /// <summary>
    /// Set through l(eie); t() checks it only when an evaluated cell yields eiW.a.
    /// </summary>
    private eie lastError;
    /// <summary>
    /// Holds the sheet, a kind code (1 delete columns, 2 insert columns, 3 insert rows, 4 delete
    /// rows) and the range of the most recent shift. It is assigned before RebuildReferences runs
    /// and read back through e().
    /// </summary>
    private eBg lastShift;
    public ejV ehj;
    public eBB i;
    public eiA m;
    /// <summary>
    /// Cells awaiting evaluation, each added with ehw = 1; the Contains checks keep each cell in
    /// the list once.
    /// </summary>
    private ePU dirtyCells;
    /// <summary>
    /// Cells whose expression is an eHP with F() true; a non-full t() marks all of them dirty
    /// again.
    /// </summary>
    private ePU volatileCells;
    /// <summary>
    /// Scratch list used only while a row or column shift runs; RebuildReferences empties it at its
    /// end.
    /// </summary>
    private ePU pendingCells;
    /// <summary>
    /// bV instances found by linear search on their w number; d(...) creates them on demand when
    /// flag is true.
    /// </summary>
    private ePU sheets;
    /// <summary>
    /// Keys are upper-case, either NAME or SHEET!NAME for a name scoped to a sheet.
    /// </summary>
    private ejj<string, eHy> definedNames;
    /// <summary>
    /// Keys are generated by r(string) as chartkey followed by the entry count, and d(string)
    /// matches them exactly as given.
    /// </summary>
    private ejj<string, eHy> chartNames;
    public bool w = false;
    /// <summary>
    /// Selects which text DH produces: bM.d() sets it true and bM.W() sets it false, and other
    /// readers force it false and put the old value back afterwards.
    /// </summary>
    public bool eho = false;
    /// <summary>
    /// When true, parse and evaluation errors are passed to ehj.r().GE instead of being thrown as
    /// eAA with code 508.
    /// </summary>
    public bool P = false;
    /// <summary>
    /// True once o() has parsed every cell's pending text without a stop request; cleared whenever
    /// a cell gets new text.
    /// </summary>
    public bool ehp = false;
    /// <summary>
    /// Set after t() finishes a pass with no stop request, and cleared by a full t() and by cell
    /// text edits. While it is set, o(false) only empties dirtyCells.
    /// </summary>
    public bool C = false;
    /// <summary>
    /// Passed as the force argument to o() when t() finds ehp false.
    /// </summary>
    public bool q = false;
    public bool D = false;
    /// <summary>
    /// Stop request: k() sets it only while ehs is 3, the loops in t() and o() check it, and the
    /// finally block in t() resets it.
    /// </summary>
    public bool ehq = false;
    public bool ehr = false;
    /// <summary>
    /// 3 while t() runs, 0 otherwise.
    /// </summary>
    public int ehs = 0;
    public string eht = ",";
    /// <summary>
    /// Keeps ei in m and creates fresh collections, a new eBB and a parser bound to this engine.
    /// </summary>
    public eWA(eiA ei)
    {
      this.m = ei;
      this.ehj = new ejV();
      this.i = new eBB();
      this.parser = new eBj(this);
      this.dirtyCells = new ePU();
      this.volatileCells = new ePU();
      this.pendingCells = new ePU();
      this.sheets = new ePU();
      this.definedNames = new ejj<string, eHy>();
      this.chartNames = new ejj<string, eHy>();
    }

    /// <summary>
    /// Runs a recalculation pass. With full true every cell that holds an expression is queued;
    /// otherwise only volatileCells are added to what edits already queued. Each queued cell with
    /// ehw not 0 is evaluated through bM.l(). The queue is emptied and C set only if no stop
    /// request arrived, and the finally block clears ehq and ehs even when an eAA is thrown.
    /// </summary>
    public void t(bool full)
    {
      // Marks the pass as running, which lets k() raise ehq.
      this.ehs = 3;
      try
      {
        if (full)
        {
          this.C = false;
        }
        // Pending text must become expressions before evaluation; with q false and C set, o only
        // empties dirtyCells.
        if (!this.ehp)
        {
          this.o(this.q);
        }
        int index;
        if (full)
        {
          for (index = 0; index < this.sheets.I(); ++index)
          {
            bV sheet = (bV)this.sheets.g(index);
            if (sheet != null)
              foreach (bM cell in sheet.B.I())
              {
                // This break leaves only the current sheet's cell loop; each later sheet's loop
                // then stops at its first cell.
                if (this.ehq)
                  break;
                // Only cells holding an expression are queued, and ehw = 1 marks them as needing
                // evaluation.
                if (cell.A() && !this.dirtyCells.Contains(cell))
                {
                  cell.ehw = 1;
                  this.dirtyCells.Add(cell);
                }
              }
          }
        }
        else
        {
          for (index = 0; index < this.volatileCells.I(); ++index)
          {
            if (this.ehq)
              break;
            bM cell = (bM)this.volatileCells.g(index);
            if (!this.dirtyCells.Contains(cell))
            {
              cell.ehw = 1;
              this.dirtyCells.J(cell);
            }
          }
        }
        if (!this.ehq)
        {
          // I() is read again on each step. So if dirtyCells holds A and B, and evaluating A
          // appends C, the loop also visits C as the third entry.
          for (index = 0; index < this.dirtyCells.I() && !this.ehq; ++index)
          {
            bM cell = (bM)this.dirtyCells.g(index);
            // ehw 0 means an earlier step already evaluated the cell, so it is not evaluated
            // again.
            if (cell.ehw == 0)
              continue;
            object value = cell.l();
            {
              // An eiW.a result becomes an error only when l(eie) has stored one. With P false it
              // is thrown; with P true it is reported and the pass goes on.
              if (value == eiW.a && this.lastError != null && !this.P)
                throw new eAA(508, this.lastError.n());
              if (value == eiW.a && this.lastError != null && this.P)
              {
                this.ehj.r().GE(this.lastError.F(), this.lastError.n());
              }
            }
          }
          // A stopped pass leaves dirtyCells as it is, and the next pass skips the cells already
          // evaluated because their ehw is 0.
          if (!this.ehq)
          {
            this.dirtyCells.Clear();
            this.C = true;
          }
        }
      }
      finally
      {
        this.ehq = false;
        this.ehs = 0;
      }
    }

    public void l(eie ei)
    {
      this.lastError = ei;
    }

    /// <summary>
    /// Drops all sheets, cells, names and queues and builds a new parser and eBB; m, ehj and the
    /// flag fields keep their values.
    /// </summary>
    public void F()
    {
      this.i = new eBB();
      this.parser = new eBj(this);
      this.dirtyCells = new ePU();
      this.volatileCells = new ePU();
      this.pendingCells = new ePU();
      this.sheets = new ePU();
      this.definedNames = new ejj<string, eHy>();
      this.chartNames = new ejj<string, eHy>();
    }

    /// <summary>
    /// Has an effect only while t() runs, and the request is taken at the next loop check in t() or
    /// o().
    /// </summary>
    public void k()
    {
      if (this.ehs == 3)
      {
        this.ehq = true;
      }
    }

    public void c(eiP Code)
    {
      this.parser.t(Code);
    }

    public ejV W()
    {
      var ret = this.ehj;
      return ret;
    }

    public eBg e()
    {
      var ret = this.lastShift;
      return ret;
    }

    /// <summary>
    /// Tries the upper-cased name as a workbook-level key first and then as a key scoped to the
    /// sheet. For example, Rate on a sheet whose m.xH name is Data is tried as RATE and then
    /// DATA!RATE. Null or empty input and unknown names give null.
    /// </summary>
    public eHy s(string n, int sheet)
    {
      if (n == null || n.Equals(""))
      {
        return null;
      }
      else
      {
        n = n.ToUpper();
        if (this.definedNames.U(n))
        {
          return (eHy)this.definedNames.t(n);
        }
        else
        {
          string sheetName = this.m.xH(sheet);
          if (!eAg.lS(sheetName))
          {
            n = (sheetName + "!" + n).ToUpper();
            if (this.definedNames.U(n))
            {
              return (eHy)this.definedNames.t(n);
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the cell at r, c on sheet sn. With flag true a missing sheet or cell is created;
    /// with flag false the result is null if either is missing.
    /// </summary>
    public bM d(int sn, int r, int c, bool flag)
    {
      for (int j = 0; j < this.sheets.I(); ++j)
      {
        bV se = (bV)this.sheets.g(j);
        if (se.w == sn)
        {
          var ret = se.p(r, c, flag);
          return ret;
        }
      }
      if (flag)
      {
        var se = new bV(sn, this);
        this.sheets.Add(se);
        return se.p(r, c, flag);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Formula text in the form eho selects, after any pending text is parsed; null when no cell
    /// exists.
    /// </summary>
    public string Y(int sn, int r, int c)
    {
      var ble = this.d(sn, r, c, false);
      if (ble != null)
      {
        return ble.I();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Plain formula text, only for cells that hold an expression; null otherwise.
    /// </summary>
    public string e(int sn, int r, int c)
    {
      var ble = this.d(sn, r, c, false);
      if (ble != null && ble.A())
      {
        return ble.W();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Parses pending text first, then returns the cell's expression.
    /// </summary>
    public eHy c(int sn, int r, int c)
    {
      var ble = this.d(sn, r, c, false);
      if (ble != null)
      {
        return ble.X();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Fills three lists in step, one entry per accepted name: its formula text, its value text and
    /// its Q(). eho is forced false so both texts use the plain form, and is put back at the end.
    /// </summary>
    public void d(ePU ableNames, ePU visibleNameValues, ePU names, bool flag, bool definedNameDisplay)
    {
      bool definedNameDisplay0 = this.eho;
      this.eho = false;
      foreach (string st in this.definedNames.A())
      {
        var fe = (eHy)this.definedNames.t(st);
        if (fe is eHg)
        {
          eHg fe2 = (eHg)fe;
          // Skips names that are, or that hold, eHy.R, and names whose expression is an eHM.
          if ((fe2 == eHy.R) || (fe2.c() == eHy.R) || (fe2.c() is eHM))
            continue;
          // With definedNameDisplay set, only names whose expression is an eHX or eHA are listed.
          if (definedNameDisplay && !(fe2.c() is eHX || fe2.c() is eHA))
          {
            continue;
          }
          string nFormula = fe2.DH(0, 0, 0);
          string nValue = fe2.c().DH(0, 0, 0);
          // Names for which eAg.lS holds on either text, or whose value text contains eiW.edb.r(),
          // are left out.
          if (eAg.lS(nFormula) || eAg.lS(nValue) || nValue.Contains(eiW.edb.r()))
            continue;
          ableNames.J(nFormula);
          visibleNameValues.J(nValue);
          names.J(((eHg)fe).Q());
        }
        else
        {
          if (!flag)
            continue;
          ableNames.Add(((eHg)fe).B());
          visibleNameValues.Add(((eHg)fe).U());
          names.J(((eHg)fe).Q());
        }
      }
      this.eho = definedNameDisplay0;
    }

    public int s()
    {
      var se = this.definedNames.l();
      return se;
    }

    /// <summary>
    /// Value text of a defined name looked up by its upper-cased key. A scoped name is found only
    /// if n already has the SHEET!NAME form, and unknown or empty names give empty text.
    /// </summary>
    public string n(string n)
    {
      if (n == null || n.Equals(""))
      {
        return "";
      }
      else
      {
        n = n.ToUpper();
        bool previousDisplay = this.eho;
        this.eho = false;
        string result = "";
        if (this.definedNames.U(n))
        {
          var entry = this.definedNames.t(n);
          if (entry is eHg)
          {
            var name = (eHg)entry;
            if (name != eHy.R && name.c() != eHy.R)
            {
              result = name.c().DH(0, 0, 0);
            }
          }
        }
        this.eho = previousDisplay;
        return result;
      }
    }

    /// <summary>
    /// Same as n(string) but for chart names, matched with n exactly as given and not upper-cased.
    /// </summary>
    public string d(string n)
    {
      if (n == null || n.Equals(""))
      {
        return "";
      }
      else
      {
        bool previousDisplay = this.eho;
        this.eho = false;
        string result = "";
        if (this.chartNames.U(n))
        {
          var entry = this.chartNames.t(n);
          if (entry is eHg)
          {
            var name = (eHg)entry;
            if (name != eHy.R && name.c() != eHy.R)
            {
              result = name.c().DH(0, 0, 0);
            }
          }
        }
        this.eho = previousDisplay;
        return result;
      }
    }

    /// <summary>
    /// Stores formula text on the cell, creating it if needed. The text is parsed later by o() or
    /// on the next read through I() or X().
    /// </summary>
    public void e(int sn, int r, int c, string v)
    {
      var ble = this.d(sn, r, c, true);
      ble.A(v);
      if (this.D)
      {
        this.t(false);
      }
    }

    /// <summary>
    /// Sets both the plain formula text and the pending text to s, so W() returns s unchanged until
    /// the text is parsed.
    /// </summary>
    public void B(int sn, int r, int c, string s)
    {
      var ble = this.d(sn, r, c, true);
      ble.W(s);
    }

    /// <summary>
    /// Attaches an expression that is already built, without going through the parser.
    /// </summary>
    public void r(int sn, int r, int c, eHy v)
    {
      var ble = this.d(sn, r, c, true);
      ble.d(v);
    }

    /// <summary>
    /// Adds a defined name. A scope is turned into a sheet name through m.xw(eWX.U(scope, 0)); if
    /// eAg.lS does not hold on that name the key becomes SHEET!NAME, and otherwise the name stays
    /// workbook-level.
    /// </summary>
    public void I(string name, string formula, bool flag, string scope)
    {
      var key = name.ToUpper();
      if (!eAg.lS(scope))
      {
        var sheetName = this.m.xw(eWX.U(scope, 0));
        if (!eAg.lS(sheetName))
        {
          key = (sheetName + "!" + name).ToUpper();
        }
      }
      this.definedNames.c(key, new eHg(name, eHy.t, this, formula, scope));
    }

    /// <summary>
    /// Registers a chart reference and returns its key, which is chartkey plus the current count
    /// (chartkey2 when two entries exist). If the text parses to eHy.R, the eie is caught and
    /// reported through ehj, and the key is still returned although nothing was stored under it.
    /// </summary>
    public string r(string reference)
    {
      var count = this.chartNames.l();
      var key = "chartkey" + count;
      bool previousDisplay = eho;
      eho = false;
      try
      {
        var expression = this.c(reference, 0);
        // eho is restored on both paths, here and in the catch block.
        eho = previousDisplay;
        if (expression != eHy.R)
        {
          expression.xT();
          this.chartNames.c(key, new eHg(key, expression, this));
        }
        else
        {
          throw new eie(508, "Unable to parse the reference or formula defined in chart {" + reference + "}.");
        }
      }
      catch (eie ex)
      {
        eho = previousDisplay;
        this.ehj.r().GE(ex.F(), ex.n());
      }
      return key;
    }

    /// <summary>
    /// Removes a defined name by its upper-cased key, so a scoped name needs the SHEET!NAME form.
    /// </summary>
    public void B(string n)
    {
      var key = n.ToUpper();
      if (this.definedNames.U(key))
      {
        this.definedNames.l(key);
      }
    }

    public void I(eiU handler)
    {
      this.ehj.l(handler);
    }

    /// <summary>
    /// Clears a cell. Its c dependents and every cell that this.i.p returns for the position are
    /// marked dirty. The cell itself is removed from its sheet, from both queues and from i.
    /// </summary>
    public void A(int sn, int r, int c, object va)
    {
      var sheet = this.FindSheet(sn);
      if (sheet != null)
      {
        bM cell = sheet.p(r, c, false);
        if (cell != null)
        {
          if (cell.c != null)
          {
            for (int j = 0; j < cell.c.Count; ++j)
            {
              bM dependent = (bM)cell.c[j];
              dependent.ehw = 1;
              if (!this.dirtyCells.Contains(dependent))
              {
                this.dirtyCells.J(dependent);
              }
            }
          }
          sheet.r(r, c);
          this.dirtyCells.Y(cell);
          this.volatileCells.Remove(cell);
          this.i.e(cell);
        }
      }
      // This lookup runs even when no sheet or cell existed, and marks dirty each cell it returns.
      var dependents = this.i.p(sn, r, c);
      if (dependents != null)
      {
        for (int j = 0; j < dependents.Count; ++j)
        {
          bM dependent = dependents[j];
          dependent.ehw = 1;
          if (!this.dirtyCells.Contains(dependent))
          {
            this.dirtyCells.J(dependent);
          }
        }
      }
      if (this.D)
      {
        this.t(false);
      }
    }

    /// <summary>
    /// Deletes c columns starting at column r of sheet sn; c of 0 or less does nothing. It parses
    /// all pending text so every formula has an expression, then queues the affected cells, records
    /// lastShift, detaches and rebuilds the formulas, and finally lets bV.s drop and re-key the
    /// cells. For example, deleting 2 columns at 3 removes columns 3 and 4 and moves a cell at
    /// column 6 to column 4.
    /// </summary>
    public void l(int sn, int r, int c)
    {
      if (c <= 0)
      {
        return;
      }
      if (!this.ehp)
      {
        this.o(true);
      }

      this.CollectDependents(sn, -1, r);
      // Only cells to the right of the deleted range keep moving formulas; bV.s discards the cells
      // inside the range.
      this.CollectFormulas(sn, -1, r + c);
      this.lastShift = new eBg(sn, 1, r, c);
      this.DetachFormulas(sn, -1, r);
      this.RebuildReferences();
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        // The re-keying runs after RebuildReferences, so the rebuilt expressions were produced
        // while cells still had their old row and column.
        ble.s(r, c);
      }
      if (this.D)
      {
        this.t(false);
      }
    }

    /// <summary>
    /// Inserts c columns at column r. The steps match l(...), except that every cell at column r or
    /// later is queued, lastShift uses code 2, and bV.l moves those cells c columns right.
    /// </summary>
    public void t(int sn, int r, int c)
    {
      if (c <= 0)
      {
        return;
      }
      if (!this.ehp)
      {
        this.o(true);
      }

      this.CollectDependents(sn, -1, r);
      this.CollectFormulas(sn, -1, r);
      this.lastShift = new eBg(sn, 2, r, c);
      this.DetachFormulas(sn, -1, r);
      this.RebuildReferences();
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        ble.l(r, c);
      }
      if (this.D)
      {
        this.t(false);
      }
    }

    /// <summary>
    /// Deletes c rows starting at row r. It queues formulas at row r + c or later and records code
    /// 4, and bV.F then removes rows r to r + c - 1 and moves later rows up by c.
    /// </summary>
    public void B(int sn, int r, int c)
    {
      if (c <= 0)
      {
        return;
      }
      if (!this.ehp)
      {
        this.o(true);
      }

      this.CollectDependents(sn, r, -1);
      this.CollectFormulas(sn, r + c, -1);
      this.lastShift = new eBg(sn, 4, r, c);
      this.DetachFormulas(sn, r, -1);
      this.RebuildReferences();
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        ble.F(r, c);
      }
      if (this.D)
      {
        this.t(false);
      }
    }

    /// <summary>
    /// Inserts c rows at row r: every cell at row r or later is queued, code 3 is recorded, and
    /// bV.U moves those cells down by c.
    /// </summary>
    public void n(int sn, int r, int c)
    {
      if (c <= 0)
      {
        return;
      }
      if (!this.ehp)
      {
        this.o(true);
      }

      this.CollectDependents(sn, r, -1);
      this.CollectFormulas(sn, r, -1);
      this.lastShift = new eBg(sn, 3, r, c);
      this.DetachFormulas(sn, r, -1);
      this.RebuildReferences();
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        ble.U(r, c);
      }
      if (this.D)
      {
        this.t(false);
      }
    }

    public void W(int sn)
    {
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        this.sheets.Y(ble);
      }
    }

    /// <summary>
    /// Parses the pending text of every cell. When force is false and C is set, it only empties
    /// dirtyCells. Otherwise each sheet's cells are copied to a list and bM.U() runs on each until
    /// a stop request. ehp is set only when no stop request came, so an interrupted run is repeated
    /// by the next caller.
    /// </summary>
    public void o(bool force)
    {
      if (!force && this.C)
      {
        this.dirtyCells.Clear();
      }
      else
      {
        for (int j = 0; j < this.sheets.I(); ++j)
        {
          bV sheet = (bV)this.sheets.g(j);
          if (sheet != null)
          {
            var cells = new ePU();
            foreach (var cell in sheet.B.I())
            {
              cells.Add(cell);
            }
            for (int k = 0; k < cells.I() && !this.ehq; ++k)
            {
              var cell = (bM)cells.g(k);
              cell.U();
            }
          }
        }
        // With C set, the dirtyCells entries that bM.d added while parsing are dropped again.
        if (this.C)
        {
          this.dirtyCells.Clear();
        }
        if (!this.ehq)
        {
          this.ehp = true;
        }
      }
    }

    /// <summary>
    /// Parses text as if it were written at row 0, column 0 of sheet sn, and returns whatever the
    /// parser gives, including eHy.R.
    /// </summary>
    public eHy c(string text, int sn)
    {
      eHy expression = this.parser.d(sn, 0, 0, text);
      return expression;
    }

    /// <summary>
    /// Merges dirtyCells into pendingCells, empties dirtyCells, then rebuilds each pending cell
    /// through bM.p(). For a valid expression that puts the cell back in dirtyCells with ehw 1, so
    /// the next pass evaluates it. Each defined name and chart name gets a clone rebuilt with Dw(0,
    /// 0, 0), and a name whose rebuild throws keeps its previous expression.
    /// </summary>
    private void RebuildReferences()
    {
      for (int j = 0; j < this.dirtyCells.I(); ++j)
      {
        var cell = (bM)this.dirtyCells.g(j);
        if (!this.pendingCells.Contains(cell))
        {
          this.pendingCells.J(cell);
        }
      }
      this.dirtyCells.Clear();
      for (int j = 0; j < this.pendingCells.I(); ++j)
      {
        var cell = (bM)this.pendingCells.g(j);
        cell.p();
      }
      this.pendingCells.Clear();
      foreach (eHy entry in this.definedNames.I())
      {
        try
        {
          var expression = ((eHg)entry).c();
          expression = (eHy)expression.Clone();
          expression = expression.Dw(0, 0, 0);
          ((eHg)entry).r(expression);
        }
        catch (Exception)
        {
        }
      }
      foreach (eHy entry in this.chartNames.I())
      {
        try
        {
          var expression = ((eHg)entry).c();
          expression = (eHy)expression.Clone();
          expression = expression.Dw(0, 0, 0);
          ((eHg)entry).r(expression);
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Takes every cell at row r or later and column c or later out of i and calls bM.n() on it. A
    /// negative bound counts as 0, so (sn, -1, 5) covers all rows from column 5 on.
    /// </summary>
    private void DetachFormulas(int sn, int r, int c)
    {
      r = (r < 0 ? 0 : r);
      c = (c < 0 ? 0 : c);
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        foreach (bM cell in ble.B.I())
        {
          if (cell.ehu >= r && cell.b >= c)
          {
            this.i.e(cell);
            cell.n();
          }
        }
      }
    }

    /// <summary>
    /// Queues in pendingCells, once each, every entry of the c lists of cells in the region
    /// (negative bounds count as 0). It then queues every cell yielded by eAR.p(this.i.k()),
    /// whatever its sheet.
    /// </summary>
    private void CollectDependents(int sn, int r, int c)
    {
      r = (r < 0 ? 0 : r);
      c = (c < 0 ? 0 : c);
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        foreach (bM cell in ble.B.I())
        {
          if (cell.ehu >= r && cell.b >= c)
          {
            if (cell.c == null)
            {
              continue;
            }
            for (int j = 0; j < cell.c.I(); ++j)
            {
              if (!this.pendingCells.Contains(cell.c.g(j)))
              {
                this.pendingCells.J(cell.c.g(j));
              }
            }
          }
        }
      }
      var dependents = eAR.p(this.i.k());
      while (dependents.MoveNext())
      {
        var cell = (bM)dependents.Current;
        if (!this.pendingCells.Contains(cell))
        {
          this.pendingCells.Add(cell);
        }
      }
    }

    /// <summary>
    /// Takes each cell in the region out of i and queues it in pendingCells if it holds an
    /// expression.
    /// </summary>
    private void CollectFormulas(int sn, int r, int c)
    {
      r = (r < 0 ? 0 : r);
      c = (c < 0 ? 0 : c);
      var ble = this.FindSheet(sn);
      if (ble != null)
      {
        foreach (bM cell in ble.B.I())
        {
          if (cell.ehu >= r && cell.b >= c)
          {
            this.i.e(cell);
            if (cell.A() && !this.pendingCells.Contains(cell))
            {
              this.pendingCells.J(cell);
            }
          }
        }
      }
    }

    /// <summary>
    /// Linear search by sheet number; returns null when no sheet matches.
    /// </summary>
    private bV FindSheet(int sn)
    {
      for (int j = 0; j < this.sheets.I(); ++j)
      {
        var sheet = (bV)this.sheets.g(j);
        if (sheet.w == sn)
        {
          return sheet;
        }
      }
      return null;
    }

    /// <summary>
    /// One sheet's cells, keyed by position in B. Q is the owning engine, whose queues the delete
    /// methods update.
    /// </summary>
    public sealed class bV
    {
      public ejj<long, eWA.bM> B;
      public eWA Q;
      public int w = -1;
      public bV(int sheet, eWA owner)
      {
        this.w = sheet;
        this.B = new ejj<long, eWA.bM>();
        this.Q = owner;
      }

      /// <summary>
      /// Packs the row into the high 32 bits and the column into the low bits: row 2, column 5
      /// gives 2 × 2^32 + 5 = 8589934597. A cell's key therefore has to be recomputed whenever it
      /// moves.
      /// </summary>
      public long X(int row, int column)
      {
        var key = (long)row << 32 | column;
        return key;
      }

      /// <summary>
      /// Removes the cell at r, c and returns false when there was none.
      /// </summary>
      public bool r(int r, int c)
      {
        var key = this.X(r, c);
        if (this.B.U(key))
        {
          this.B.l(key);
          return true;
        }
        else
        {
          return false;
        }
      }

      /// <summary>
      /// Returns the existing cell; otherwise, with create true, a new cell stored under its key,
      /// or null when create is false.
      /// </summary>
      public bM p(int r, int c, bool create)
      {
        bM cell = null;
        long key = this.X(r, c);
        if (this.B.U(key))
        {
          return this.B.t(key);
        }
        else
        {
          if (create)
          {
            cell = new bM(this.w, r, c, this.Q);
            this.B.c(key, cell);
          }
          return cell;
        }
      }

      /// <summary>
      /// Deletes c columns from column r. Cells in [r, r + c) are dropped from the map, from Q's
      /// dirty and volatile lists and from Q.i. All other cells go through bM.r(r, -c), which moves
      /// only those at column r or later, and are re-keyed into a new map that replaces B.
      /// </summary>
      public void s(int r, int c)
      {
        var moved = new ejj<long, eWA.bM>();
        foreach (var cell in this.B.I())
        {
          if (cell.b >= r && cell.b < r + c)
          {
            this.Q.dirtyCells.Y(cell);
            this.Q.volatileCells.Y(cell);
            this.Q.i.e(cell);
          }
          else
          {
            cell.r(r, -c);
            var key = this.X(cell.ehu, cell.b);
            moved.c(key, cell);
          }
        }
        this.B = moved;
      }

      /// <summary>
      /// Cells at column r or later move right by c, and every cell is re-keyed into a rebuilt B.
      /// </summary>
      public void l(int r, int c)
      {
        var moved = new ejj<long, eWA.bM>();
        foreach (var cell in this.B.I())
        {
          cell.r(r, c);
          var key = this.X(cell.ehu, cell.b);
          moved.c(key, cell);
        }
        this.B = moved;
      }

      /// <summary>
      /// Row version of s(int,int): rows in [r, r + c) are dropped and later rows move up by c.
      /// </summary>
      public void F(int r, int c)
      {
        var moved = new ejj<long, eWA.bM>();
        foreach (var cell in this.B.I())
        {
          if (cell.ehu >= r && cell.ehu < r + c)
          {
            this.Q.dirtyCells.Y(cell);
            this.Q.volatileCells.Y(cell);
            this.Q.i.e(cell);
          }
          else
          {
            cell.l(r, -c);
            var key = this.X(cell.ehu, cell.b);
            moved.c(key, cell);
          }
        }
        this.B = moved;
      }

      /// <summary>
      /// Row version of l(int,int): row r and later rows move down by c.
      /// </summary>
      public void U(int r, int c)
      {
        var moved = new ejj<long, eWA.bM>();
        foreach (var cell in this.B.I())
        {
          cell.l(r, c);
          var key = this.X(cell.ehu, cell.b);
          moved.c(key, cell);
        }
        this.B = moved;
      }
    }

    /// <summary>
    /// One cell: its expression E, cached plain and display texts, unparsed pendingText, the last
    /// value, and its position (s sheet, ehu row, b column). ehw is 0 when the value is current, 1
    /// when it needs evaluation and 2 while its expression is being evaluated. c lists cells that
    /// are marked dirty when this cell's value changes.
    /// </summary>
    public sealed class bM
    {
      public eHy E = null;
      private string formula = null;
      private string displayFormula = null;
      private string pendingText = null;
      private object cellValue = null;
      private eWA owner;
      public byte ehw;
      public ePU c;
      public int s = -1;
      public int b = -1;
      public int ehu = -1;
      public bM(int n, int r, int c, eWA p)
      {
        this.s = n;
        this.ehu = r;
        this.b = c;
        this.owner = p;
      }

      /// <summary>
      /// Moves the column by count only when it is at or right of column; l(int,int) does the same
      /// for the row.
      /// </summary>
      public void r(int column, int count)
      {
        if (this.b >= column)
        {
          this.b += count;
        }
      }

      public void l(int row, int count)
      {
        if (this.ehu >= row)
        {
          this.ehu += count;
        }
      }

      /// <summary>
      /// Makes the cell hold a plain value: the expression and cached texts are dropped, and
      /// SetValue stores the value and marks dependents dirty if it changed.
      /// </summary>
      public void r(object v)
      {
        this.E = null;
        this.formula = null;
        this.displayFormula = null;
        this.SetValue(v);
      }

      /// <summary>
      /// Does nothing when v equals the current value (both null, or Equals). Otherwise it stores v
      /// and marks dirty, with ehw 1, each cell in c and each cell that owner.i.p returns for this
      /// position.
      /// </summary>
      private void SetValue(object v)
      {
        if (v == null && v == this.cellValue || (v != null && v.Equals(this.cellValue)))
        {
          return;
        }
        this.cellValue = v;
        if (this.c != null)
        {
          for (int j = 0; j < this.c.Count; ++j)
          {
            bM dependent = (bM)this.c[j];
            dependent.ehw = 1;
            if (!this.owner.dirtyCells.Contains(dependent))
            {
              this.owner.dirtyCells.J(dependent);
            }
          }
        }
        var dependents = this.owner.i.p(this.s, this.ehu, this.b);
        if (dependents != null)
        {
          for (int j = 0; j < dependents.Count; ++j)
          {
            bM dependent = (bM)dependents[j];
            dependent.ehw = 1;
            if (!this.owner.dirtyCells.Contains(dependent))
            {
              this.owner.dirtyCells.J(dependent);
            }
          }
        }
      }

      /// <summary>
      /// Text of the value. eiW.a and eiW.T give empty text and other eiW values their r(). An eik
      /// with e() above 1 gives eiW.b's text; otherwise its first element, or empty text. Anything
      /// else goes through eiH.h.
      /// </summary>
      public string r()
      {
        if (this.cellValue is eiW)
        {
          if (this.cellValue == eiW.a || this.cellValue == eiW.T)
          {
            return "";
          }
          else
          {
            return ((eiW)this.cellValue).r();
          }
        }
        else
        {
          if (this.cellValue is eik)
          {
            var array = (eik)this.cellValue;
            if (array.e() > 1)
            {
              return eiW.b.r();
            }
            var values = array.t(false);
            if (values.Length <= 0)
            {
              return "";
            }
            else
            {
              return values[0] == null ? "" : values[0].ToString();
            }
          }
          else
          {
            return eiH.h(this.cellValue);
          }
        }
      }

      /// <summary>
      /// Returns the value, evaluating it first when needed. With ehw 1, the state becomes 2 before
      /// E.s runs, so a call that reaches this cell again during that evaluation hits case 2 and
      /// stores eiW.T. A result other than eHy.C is stored, its kind goes to m.wq (3 for eiW, 2 for
      /// bool, 4 for string, 1 otherwise), its text goes to m.wE, and ehw becomes 0. eHy.C is
      /// returned unstored and leaves ehw at 1.
      /// </summary>
      public object l()
      {
        if (this.E != null && this.ehw != 0 && this.E != eHy.R)
        {
          switch (this.ehw)
          {
          case 2:
            this.SetValue(eiW.T);
            break;
          case 1:
            this.ehw = 2;
            object result = this.E.s(this.ehu, this.b, this.s);
            if (result != eHy.C)
            {
              this.SetValue(result);
              if (result is eiW)
              {
                owner.m.wq(this.s, this.ehu, this.b, 3);
              }
              else
              {
                if (result is bool)
                {
                  owner.m.wq(this.s, this.ehu, this.b, 2);
                }
                else
                {
                  if (result is string)
                  {
                    owner.m.wq(this.s, this.ehu, this.b, 4);
                  }
                  else
                  {
                    owner.m.wq(this.s, this.ehu, this.b, 1);
                  }
                }
              }
              owner.m.wE(this.s, this.ehu, this.b, this.r());
              this.ehw = 0;
            }
            else
            {
              this.ehw = 1;
              return result;
            }
            break;
          }
        }
        return this.cellValue;
      }

      public bool A()
      {
        return this.E != null;
      }

      /// <summary>
      /// Plain text, built once with eho false and cached until the expression changes; null
      /// without a valid expression.
      /// </summary>
      public string W()
      {
        if (this.formula == null && this.E != null && this.E != eHy.R)
        {
          bool definedNameDisplay = this.owner.eho;
          this.owner.eho = false;
          this.formula = this.E.DH(this.ehu, this.b, this.s);
          this.owner.eho = definedNameDisplay;
        }
        return this.formula;
      }

      /// <summary>
      /// Display text, built once with eho true and cached like W().
      /// </summary>
      public string d()
      {
        if (this.displayFormula == null && this.E != null)
        {
          bool definedNameDisplay = this.owner.eho;
          this.owner.eho = true;
          this.displayFormula = this.E.DH(this.ehu, this.b, this.s);
          this.owner.eho = definedNameDisplay;
        }
        return this.displayFormula;
      }

      /// <summary>
      /// Parses any pending text first, then returns the display or plain text as eho selects.
      /// </summary>
      public string I()
      {
        this.U();
        if (this.owner.eho)
        {
          return this.d();
        }
        else
        {
          return this.W();
        }
      }

      /// <summary>
      /// Stores new formula text for later parsing, first clearing any value, which marks
      /// dependents dirty. Text equal to the cached plain, display or pending text is ignored.
      /// Otherwise ehp and C are cleared, so the next t() or o() parses it.
      /// </summary>
      public void A(string v)
      {
        if (this.cellValue != null)
        {
          this.SetValue(null);
        }
        if ((v == null && this.E == null) || (v != null && (v.Equals(this.formula) || v.Equals(this.displayFormula) || v.Equals(this.pendingText))))
        {
          return;
        }
        this.pendingText = v;
        this.owner.ehp = false;
        this.owner.C = false;
      }

      /// <summary>
      /// Unlike A(string), this keeps the value and skips the equality check.
      /// </summary>
      public void W(string s)
      {
        this.formula = this.pendingText = s;
        this.owner.ehp = false;
        this.owner.C = false;
      }

      /// <summary>
      /// Rebuilds the expression from a clone passed to Dw at the cell's current position and
      /// installs it with d(); a NotSupportedException leaves the old expression in place.
      /// </summary>
      public void p()
      {
        if (this.E == null)
        {
          return;
        }
        try
        {
          var expression = (eHy)this.E.Clone();
          expression = expression.Dw(this.ehu, this.b, this.s);
          this.d(expression);
        }
        catch (NotSupportedException)
        {
        }
      }

      /// <summary>
      /// Parses pendingText, if there is any. eho is set false when plain text is cached and true
      /// when only display text is, otherwise it stays as it is. eHy.R is reported as an invalid
      /// formula. A parser eie is rethrown as eAA 508 unless owner.P is set; in that case it is
      /// reported and d() installs null as the expression.
      /// </summary>
      internal void U()
      {
        if (this.pendingText == null || this.pendingText.Length <= 0)
        {
          return;
        }
        bool definedNameDisplay = this.owner.eho;
        if (this.formula != null && this.formula.Length > 0)
        {
          this.owner.eho = false;
        }
        else
        {
          if (this.displayFormula != null && this.displayFormula.Length > 0)
          {
            this.owner.eho = true;
          }
        }
        eHy expression = null;
        try
        {
          expression = this.owner.parser.d(this.s, this.ehu, this.b, this.pendingText);
          if (expression == eHy.R)
          {
            this.owner.ehj.r().GE(508, "Invalid formula: " + this.pendingText);
          }
        }
        catch (eie ex)
        {
          if (!this.owner.P)
          {
            // eho is restored here because the restore after the try block is skipped when
            // throwing.
            this.owner.eho = definedNameDisplay;
            throw new eAA(508, ex.n());
          }
          else
          {
            this.owner.ehj.r().GE(ex.F(), ex.n());
          }
        }
        this.owner.eho = definedNameDisplay;
        this.d(expression);
        if (expression != eHy.R)
        {
          this.pendingText = null;
          this.formula = null;
          this.displayFormula = null;
        }
      }

      public eHy X()
      {
        this.U();
        var ret = this.E;
        return ret;
      }

      /// <summary>
      /// Installs an expression. The cell first leaves volatileCells and i, the old expression's
      /// xL(this) runs, then the new one's xM(this), and the cached texts are dropped. A valid
      /// expression queues the cell with ehw 1, and an eHP whose F() is true puts it back in
      /// volatileCells.
      /// </summary>
      public void d(eHy expression)
      {
        this.owner.volatileCells.Y(this);
        this.owner.i.e(this);
        if (this.E != null)
        {
          this.E.xL(this);
        }
        this.E = expression;
        if (this.E != null)
        {
          this.E.xM(this);
        }
        this.formula = null;
        this.displayFormula = null;
        this.pendingText = null;
        if (this.E != null && this.E != eHy.R)
        {
          this.ehw = 1;
          if (!this.owner.dirtyCells.Contains(this))
          {
            this.owner.dirtyCells.J(this);
          }
          if (this.E is eHP && ((eHP)this.E).F())
          {
            this.owner.volatileCells.Add(this);
          }
        }
      }
      /// <summary>
      /// Calls xL(this) on the expression without clearing it; DetachFormulas uses this before a
      /// shift.
      /// </summary>
      public void n()
      {
        if (this.E != null)
        {
          this.E.xL(this);
        }
      }
    }
  }
}
