/*
 * Keeps a spreadsheet workbook in memory and moves it to and from an Office Open XML package held
 * by the WSX archive. Gt resets everything with m(), reads the whole package, and lets the nested
 * WorkbookReader parse workbook.xml into WSI sheets, WWh pivot entries, defined names and
 * settings; it then loads each sheet fully or only its relationships. Most editing calls act on
 * the sheet at currentSheet and on currentRange. Any change to the selection, the sheet or the row
 * layout hands requestedRange and currentRange back to that sheet's R method. Gm first replays
 * deferred row operations. It then either patches the loaded sheets into the open archive, when
 * loadAllSheets is false, or builds a complete new package from generated parts.
 */
namespace rxo220u {
using System;

/// <summary>
/// The order of the sheets list gives each sheet's position, while WSI.n() gives its id, and the
/// methods below take one or the other, so check which before passing a value.
/// </summary>
internal class WWX : Wcd {

  /// <summary>
  /// Computed by WSd.E from a font's Y() and d() values and dpi: the constructor uses Wcf.J, and Gt
  /// replaces it with a width from the loaded styles' default font when there is one.
  /// </summary>
  private int defaultCharWidth;
  private WSX archive;
  private WSM relationships;
  private WSt sharedStrings;
  private WSG styles;
  private WSJ contentTypes;
  private WSV extraParts;
  private WSS theme;
  /// <summary>
  /// Parses workbook.xml and core.xml during Gt and keeps the raw XML of top-level workbook
  /// elements, which partial saves reuse when rewriting workbook.xml.
  /// </summary>
  private WWX.WorkbookReader workbookReader;
  private string fileName = null;
  /// <summary>
  /// WSI objects in tab order; the constructor fills it through K(3), and after m() empties it a
  /// load refills it through the reader.
  /// </summary>
  private cup sheets = null;
  /// <summary>
  /// Position of the tab marked active in the saved workbook.xml; read from workbookView, reset to
  /// 0 when a removal leaves it past the end, and moved to the first visible sheet by
  /// BuildWorkbookXml.
  /// </summary>
  private int activeTab = 0;
  /// <summary>
  /// Cell block set by R(row, column, rows, columns); it is handed to the current sheet's R
  /// together with currentRange after every selection, sheet or row change.
  /// </summary>
  private WcI requestedRange = new WcI(0, 0);
  /// <summary>
  /// The range used by the cell accessors and formula calls below; this class passes it to the
  /// sheet's range methods and never computes it itself.
  /// </summary>
  private WcI currentRange = new WcI(0, 0);
  /// <summary>
  /// Position, not id, of the sheet returned by R(); O(int) and GS keep it inside the list.
  /// </summary>
  private int currentSheet = 0;
  private WSl formulas = null;
  /// <summary>
  /// Written as calcId in calcPr for a full save; replaced by the value found in a loaded
  /// workbook's calcPr.
  /// </summary>
  private string calcId = "125725";  // Excel
  /// <summary>
  /// Written into dc:creator of core.xml; replaced by the text of the creator element read from
  /// docProps/core.xml.
  /// </summary>
  private string creator = "nsoftware";
  /// <summary>
  /// Used with the font values to compute defaultCharWidth; a change through GW takes effect only
  /// when Gt next recomputes the width.
  /// </summary>
  private int dpi = 96;
  /// <summary>
  /// Checked by a full save: while false, Gm throws error 514 if the target path already names an
  /// existing file.
  /// </summary>
  private bool overwrite = false;
  /// <summary>
  /// Chooses the mode: true parses every sheet and saves a rebuilt package; false reads only
  /// relationship parts and saves by replacing parts in the archive opened by Gt.
  /// </summary>
  private bool loadAllSheets = true;
  /// <summary>
  /// Copied to the reader, the style table and the shared string table by b(bool).
  /// </summary>
  private bool tracking = true;
  private bool optionEnabled = true;
  /// <summary>
  /// When true together with loadAllSheets, Gt calls archive.h() after all sheets are read.
  /// </summary>
  private bool finishLoad = true;
  private bool extraOptionEnabled = true;
  private bool extraOptionActive = false;
  /// <summary>
  /// Passed to sharedStrings.C(int) by the constructor and by m(); a value set by GA is used at the
  /// next m(), which Gt runs first.
  /// </summary>
  private int stringTableOption = 0;
  /// <summary>
  /// When true, V and x record row changes on the sheet under code 3 instead of applying them, and
  /// Gm replays them before saving.
  /// </summary>
  private bool deferRowOperations = false;
  /// <summary>
  /// Zero leaves defaultThemeVersion out of workbookPr; a loaded workbookPr with that attribute
  /// replaces it.
  /// </summary>
  private int defaultThemeVersion = 0;
  /// <summary>
  /// Handed to each sheet through Pu just before its XML is built in a full save.
  /// </summary>
  private bool sheetWriteOption = false;
  /// <summary>
  /// Filled by the reader from pivotCache elements; a pivot's position plus the sheet count fixes
  /// its relationship id.
  /// </summary>
  private cup pivots = null;  // Pivots

  /// <summary>
  /// Formulas and the sheet list are created before K(3), which builds sheets through GR; on the
  /// empty list K(3) appends Sheet1, Sheet2 and Sheet3 with ids 1, 2 and 3.
  /// </summary>
  public WWX() : base() {

    formulas = new WSl(this);
    sheets = new cup();
    sharedStrings = new WSt();
    styles = new WSG();
    archive = new WSX();
    workbookReader = new WWX.WorkbookReader(this);
    theme = new WSS();
    contentTypes = new WSJ();
    extraParts = new WSV();
    pivots = new cup();

    // Create the default worksheets
    K(3);
    sharedStrings.C(stringTableOption);
    // Starts from Wcf.J's font values; Gt may replace this with the loaded workbook's default
    // font.
    defaultCharWidth = WSd.E(Wcf.J.Y(), Wcf.J.d(), dpi);
    defaultThemeVersion = 0;

  }

  // Empties the sheets and data that have been filled dynamically.
  public void m() {

    // Named formulas are cleared before the sheets go. Each sheet gets T() before the list is
    // emptied, and the list stays empty until a load adds sheets, so R() and the other
    // current-sheet calls need sheets first.
    formulas.d();

    // Throw away sheets, values and formats
    int index = 0;
    for (; index < sheets.O(); index++) {
      ((WSI)(sheets.C(index))).T();
    }
    sheets.Clear();
    currentSheet = 0;
    // The string table and styles are cleared here; the string table is set up again further down
    // with the current option.
    sharedStrings.C();
    styles.p();
    theme.Y();
    // Drops the elements captured by the previous load so they are not carried into the next
    // workbook.xml rewrite.
    workbookReader.U();

    // Recreate the non-dynamic data
    archive.d();
    // Same call as in the constructor, so a value set by GA takes effect here.
    sharedStrings.C(stringTableOption);

    // Empty the pivot definitions
    for (index = 0; index < pivots.O(); index++) {
      ((WWh)(pivots.C(index))).C();
    }
    pivots.Clear();

  }

  public void G(cIZ source) {
    archive.O(source);
  }

  public void A(bool value) {
    archive.V(value);
  }

  public void i(bool value) {
    finishLoad = value;
  }

  public void h(bool value) {
    sheetWriteOption = value;
  }

  public string l() {
    string result = archive.R();
    return result;
  }

  public bool w() {
    bool result = finishLoad;
    return result;
  }

  public int q() {
    int count = sheets.O();
    return count;
  }

  /// <summary>
  /// Returns the sheet id (n()), not the position, of the first sheet whose name cuZ.U matches, or
  /// -1; callers such as Ge feed that id to m(int).
  /// </summary>
  public int to(string name) {
    int index = 0;
    for (; index < q(); index++) {
      if (cuZ.U(name, this.R(index).K())) {
        return this.R(index).n();
      }
    }
    return -1;
  }

  /// <summary>
  /// Linear search by sheet id; null when no sheet carries it, which the id-based accessors below
  /// turn into empty or zero results.
  /// </summary>
  public WSI m(int sheetId) {
    int index = 0;
    for (; index < q(); index++) {
      if (this.R(index).n() == sheetId) {
        return this.R(index);
      }
    }
    return null;
  }

  /// <summary>
  /// Position-based: an index outside 0 to q()-1 gives an empty string instead of an exception.
  /// </summary>
  public string tv(int index) {
    if (index >= 0 && index < q()) {
      return this.R(index).K();
    } else {
      return "";
    }
  }

  public string tr(int sheetId) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      return sheet.K();
    } else {
      return "";
    }
  }

  /// <summary>
  /// Both return 0 for an unknown id, so a caller cannot tell a missing sheet from a stored 0.
  /// </summary>
  public int tu(int sheetId) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      return sheet.G();
    } else {
      return 0;
    }
  }

  public int tk(int sheetId) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      return sheet.d();
    } else {
      return 0;
    }
  }

  /// <summary>
  /// Returns null for an unknown sheet id. A cell whose E type code is 1 has its value read as a
  /// string and returned as a boxed double when WSd.O parses it, so "2.5" becomes 2.5. If parsing
  /// fails, or for any other type, the stored object is returned as is.
  /// </summary>
  public object HI(int sheetId, int row, int column) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      if (sheet.n() == sheetId) {
        object value = sheet.i(row, column);
        int cellType = sheet.E(row, column);
        if (value != null && cellType == 1) {
          double[] number = new double[1];
          if (WSd.O((string)value, number)) {
            return (object)number[0];
          }
          return value;
        }
        return value;
      }
    }
    return null;
  }

  /// <summary>
  /// Writes are skipped without error when no sheet has the id; WB behaves the same way.
  /// </summary>
  public void Wc(int sheetId, int row, int column, string text) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      sheet.Y(row, column, text);
    }
  }

  public void WB(int sheetId, int row, int column, int value) {
    WSI sheet = m(sheetId);
    if (sheet != null) {
      sheet.j(row, column, value);
    }
  }

  /// <summary>
  /// Casts the list entry at a position to WSI with no range check of its own.
  /// </summary>
  public WSI R(int index) {
    WSI sheet = (WSI)(sheets.C(index));
    return sheet;
  }

  public int S() {
    int tab = activeTab;
    return tab;
  }

  public int U() {
    int index = currentSheet;
    return index;
  }

  public int A() {
    int value = dpi;
    return value;
  }

  public int E() {
    int width = defaultCharWidth;
    return width;
  }

  /// <summary>
  /// The sheet at currentSheet; nearly every editing method below goes through it.
  /// </summary>
  public WSI R() {
    WSI sheet = this.R(currentSheet);
    return sheet;
  }

  public WSl p() {
    WSl result = formulas;
    return result;
  }

  public bool O() {
    bool result = this.R().w();
    return result;
  }

  public bool d() {
    bool result = loadAllSheets;
    return result;
  }

  public bool C() {
    bool result = optionEnabled;
    return result;
  }

  public bool G() {
    bool result = tracking;
    return result;
  }

  public string K() {
    string a = this.R().TL();
    return a;
  }

  public string z() {
    string a = this.R().TT();
    return a;
  }

  public WSt lm() {
    WSt result = sharedStrings;
    return result;
  }

  public WSG ll() {
    WSG result = styles;
    return result;
  }

  public bool lw() {
    bool result = extraOptionEnabled;
    return result;
  }

  public bool ly() {
    bool result = extraOptionActive;
    return result;
  }

  public WSV lq() {
    WSV result = extraParts;
    return result;
  }

  /// <summary>
  /// Stores the tab position as given, without checking it against the sheet count;
  /// BuildWorkbookXml later uses it as a position.
  /// </summary>
  public void S(int tab) {
    activeTab = tab;
  }

  /// <summary>
  /// Resizes the workbook to count sheets by removing from the end or appending. With 5 sheets,
  /// K(3) removes positions 4 then 3; with 1 sheet, K(3) appends two. GS refuses to remove the last
  /// sheet, so a count below 1 ends in error 513 once one sheet is left.
  /// </summary>
  public void K(int count) {
    for (; count < q(); ) {
      this.GS(q() - 1);
    }
    for (; count > q(); ) {
      this.GR(q());
    }
  }

  /// <summary>
  /// Out-of-range positions throw 505 and leave currentSheet unchanged; a valid one makes the newly
  /// selected sheet recompute currentRange from requestedRange.
  /// </summary>
  public void O(int index) {
    if (index < 0 || index >= q()) {
      throw new WWf(505, "Invalid sheet index.");
    }
    currentSheet = index;
    this.R().R(requestedRange, currentRange);
  }

  /// <summary>
  /// An existing column format is updated in place, or a new Wcf is started when the sheet has
  /// none. Either way the format is stored back through b.
  /// </summary>
  public void i(int column, string format) {
    WSI sheet = this.R();
    Wcf columnFormat = sheet.PP(column);
    if (columnFormat == null) {
      columnFormat = new Wcf();
    }
    columnFormat.K(format);
    sheet.b(column, columnFormat);
  }

  public void p(bool value) {
    this.R().PK(value);
  }

  public void U(bool value) {
    loadAllSheets = value;
  }

  public void C(bool value) {
    optionEnabled = value;
  }

  /// <summary>
  /// Keeps the flag in the reader, styles and shared strings in step with the field.
  /// </summary>
  public void b(bool value) {
    tracking = value;
    workbookReader.C(value);
    styles.C(value);
    sharedStrings.C(value);
  }

  /// <summary>
  /// A null or empty string passes null to formulas.R; any other text is wrapped in a new WWI.
  /// </summary>
  public void d(string value) {
    WWI source = null;
    if (value != null && value.Length > 0) {
      source = new WWI(value);
    }
    formulas.R(source);
  }

  /// <summary>
  /// Only stores the value; defaultCharWidth keeps its old width until Gt recomputes it.
  /// </summary>
  public void GW(int value) {
    dpi = value;
  }

  public bool lS() {
    bool result = this.R().T(currentRange);
    return result;
  }

  public void GG(bool value) {
    extraOptionEnabled = value;
  }

  public void Gy(bool value) {
    extraOptionActive = value;
  }

  /// <summary>
  /// Used at the next m(), not immediately.
  /// </summary>
  public void GA(int value) {
    stringTableOption = value;
  }

  public void Gi(bool value) {
    deferRowOperations = value;
  }

  /// <summary>
  /// Converts a start plus sizes into inclusive bounds: row 2, column 3, rows 4, columns 1 gives
  /// H=2, J=3, L=5, t=3. A size of 0 gives an end one before the start. dta is reset to 0 each
  /// time.
  /// </summary>
  public void R(int row, int column, int rows, int columns) {
    requestedRange.H = row;
    requestedRange.J = column;
    requestedRange.L = row + rows - 1;
    requestedRange.t = column + columns - 1;
    requestedRange.dta = 0;
    this.R().R(requestedRange, currentRange);
  }

  /// <summary>
  /// Everything is reset first, and the whole package is read before any part is parsed; a WWf from
  /// reading is rethrown as error 501 carrying its message.
  /// </summary>
  public void Gt(string path) {
    m();
    fileName = path;
    relationships = new WSM();
    try {
      archive.j(path);  // Read the entire file
    } catch (WWf exc) {
      throw new WWf(501, "Error loading file: " + pO.Fh(exc));
    }
    // workbook.xml must be parsed before the loops below, because the reader adds the sheets and
    // pivot entries they iterate; core.xml goes through the same reader, whose creator handler
    // picks up the author.
    workbookReader.G(archive.K("xl/workbook.xml"));
    workbookReader.G(archive.K("docProps/core.xml"));
    // Relationships must be read before Gh, Gv and the pivot loop, which all turn an r:id into a
    // part path through relationships.h.
    relationships.G(archive.K("xl/_rels/workbook.xml.rels"));
    sharedStrings.G(archive.K("xl/sharedStrings.xml"));
    styles.G(archive.K("xl/styles.xml"));
    contentTypes.G(archive.K("[Content_Types].xml"));
    theme.tJ(archive.K("xl/theme/theme1.xml"));

    // Styles were read just above, so the default font, when present, gives a new defaultCharWidth
    // at the current dpi.
    Wcf defaultFont = styles.O();
    if (defaultFont != null) {
      defaultCharWidth = WSd.E(defaultFont.Y(), defaultFont.d(), dpi);
    }

    // Full mode parses each sheet's XML; otherwise Gv reads just each sheet's relationship part.
    if (loadAllSheets) {
      for (int index = 0; index < sheets.O(); index++) {
        this.Gh(index);
      }
    } else {
      for (int index = 0; index < sheets.O(); index++) {
        Gv(index);
      }
    }

    if (loadAllSheets && finishLoad) {
      archive.h();
    }

    // Read out the pivots and the related data
    for (int index = 0; index < pivots.O(); index++) {
      WWh pivot = (WWh)(pivots.C(index));
      // The cache definition's file name is the text after the last '/' of the r:id target. It
      // also names the .rels part, and with pivotCacheDefinition replaced by pivotCacheRecords it
      // names the records part. Target pivotCache/pivotCacheDefinition1.xml gives
      // pivotCacheDefinition1.xml, pivotCacheDefinition1.xml.rels and pivotCacheRecords1.xml,
      // stored on the WWh through l, p and V.
      string target = relationships.h(pivot.q());
      string definitionName = cuZ.l(target, (target.LastIndexOf("/") + 1));
      pivot.l(definitionName);
      pivot.dzg.tJ(archive.K("xl/pivotCache/" + definitionName));
      string relsName = definitionName + ".rels";
      pivot.p(relsName);
      pivot.j.tJ(archive.K("xl/pivotCache/_rels/" + relsName));
      string recordsName = definitionName.Replace("pivotCacheDefinition", "pivotCacheRecords");
      pivot.V(recordsName);
      pivot.dzh.tJ(archive.K("xl/pivotCache/" + recordsName));
    }
  }

  // Reads one worksheet, including any media files it refers to.
  public void Gh(int index) {
    // Out-of-range positions and sheets whose h() is already true are ignored. A target starting
    // with '/' is package-absolute and loses the slash; any other target is relative to xl/, so
    // worksheets/sheet2.xml becomes xl/worksheets/sheet2.xml, with relationships at
    // xl/worksheets/_rels/sheet2.xml.rels.
    if (index > -1 && index < sheets.O()) {
      WSI sheet = this.R(index);
      if (!(sheet.h())) {
        string target = relationships.h(sheet.x());
        if (target.StartsWith("/")) {
          target = cuZ.l(target, 1);
        } else {
          target = "xl/" + target;
        }
        sheet.PE(archive.K(target));  // zip -> sheet{N}.xml
        // When the target has no '/', LastIndexOf gives -1 and the position passed to cuZ.l is 0.
        string relsPath = "xl/worksheets/_rels/" + (cuZ.l(target, (target.LastIndexOf("/") + 1))) + ".rels";
        sheet.q(archive, relsPath);
      }
    }
  }

  // Reads just the rels relationship file for one worksheet.
  public void Gv(int index) {
    // Same target resolution as Gh, but only the relationship part is handed to the sheet through
    // q, and the sheet XML is not parsed.
    if (index > -1 && index < sheets.O()) {
      WSI sheet = this.R(index);
      if (!(sheet.h())) {
        string target = relationships.h(sheet.x());
        if (target.StartsWith("/")) {
          target = cuZ.l(target, 1);
        } else {
          target = "xl/" + target;
        }
        string relsPath = "xl/worksheets/_rels/" + (cuZ.l(target, (target.LastIndexOf("/") + 1))) + ".rels";
        sheet.q(archive, relsPath);
      }
    }
  }

  /// <summary>
  /// Deferred row changes are replayed before either save mode, so the formulas and sheets written
  /// include them.
  /// </summary>
  public void Gm(string path) {
    ApplyDeferredRowOperations();

    // Partial mode works on the archive opened by Gt. Loaded sheets, shared strings and styles
    // replace their parts, and workbook.xml is regenerated from the reader's captured elements
    // only when formulas.f() is positive. Failures are wrapped in WWf.
    if (!loadAllSheets) {

      // Write the loaded sheets to the workbook data
      WriteLoadedParts();

      // Save the workbook if necessary
      if (formulas.f() > 0) {
        try {
          archive.b("xl/workbook.xml", pO.FE(workbookReader.i()));
        } catch (System.Exception exc) {
          throw new WWf(exc);
        }
      }

    } else {

      // The existence check runs only for a non-empty path and outside the try below, so error 514
      // reaches the caller unchanged.
      if (path != null && path.Length > 0) {
        cuB file = new cuB(path);
        if (file.b()) {
          if (!this.overwrite) {
            throw new WWf(514, "The specified file exists and Overwrite is set to False.");
          }
        }
      }

      archive.d();

      try {
        archive.x(path);

        // Shared strings and styles are reset before any sheet is written, and their parts are
        // added only after every sheet, so the tables written are those built up while the sheets
        // were written.
        sharedStrings.C();
        styles.p();

        // Write the Core XML Files
        archive.i("xl/workbook.xml", pO.FE(BuildWorkbookXml()));
        archive.i("docProps/app.xml", pO.FE(this.BuildAppXml()));
        archive.i("docProps/core.xml", pO.FE(this.BuildCoreXml()));
        archive.i("_rels/.rels", pO.FE(BuildRootRelsXml()));
        archive.i("xl/_rels/workbook.xml.rels", pO.FE(this.BuildWorkbookRelsXml()));
        // Content types are built from the current sheet and pivot lists, so they are written
        // after those lists are final.
        archive.i("[Content_Types].xml", pO.FE(contentTypes.R(sheets, pivots)));
        styles.K();

        // Write all of the worksheets to file
        for (int index = 0; index < sheets.O(); index++) {
          // Sheet parts are numbered by position, sheet1.xml for position 0, matching rId{n} in
          // BuildSheetsXml and BuildWorkbookRelationships; each sheet's z receives the archive and
          // that same number before its XML is built.
          WSI sheet = (WSI)(sheets.C(index));
          sheet.z(archive, index + 1);
          archive.i(WSd.A("xl/worksheets/sheet{0}.xml", WSd.A(index + 1)), pO.FE(this.BuildSheetXml(index)));
        }

        // Write all of the pivots to file
        for (int index = 0; index < pivots.O(); index++) {
          // A pivot cache part is written only when its q() is false, under the names taken from
          // m(), Y() and T().
          WWh pivot = (WWh)(pivots.C(index));
          // Write the pivot cache files.
          if (!(pivot.dzg.q())) {
            archive.i("xl/pivotCache/" + pivot.m(), pO.FE(pivot.dzg.h()));
          }
          if (!(pivot.j.q())) {
            archive.i("xl/pivotCache/_rels/" + pivot.Y(), pO.FE(pivot.j.h()));
          }
          if (!(pivot.dzh.q())) {
            archive.i("xl/pivotCache/" + pivot.T(), pO.FE(pivot.dzh.h()));
          }
        }

        // Write the Final XML Files (This is at the end as some are made after all the others)
        extraParts.U(archive);
        archive.i("xl/sharedStrings.xml", pO.FE(sharedStrings.f()));
        // The built-in theme from BuildDefaultThemeXml is written when theme.q() is true;
        // otherwise the loaded theme's XML from h() is written.
        if (theme.q()) {
          archive.i("xl/theme/theme1.xml", pO.FE(this.BuildDefaultThemeXml()));
        } else {
          archive.i("xl/theme/theme1.xml", pO.FE(theme.h()));
        }
        archive.i("xl/styles.xml", pO.FE(styles.Y()));

        // Close the Filesystem Image
        archive.i();
      } catch (System.Exception exc) {
        // Any exception in the full save, a WWf included, is rethrown as error 507 with its
        // message.
        throw new WWf(507, "Save document error: " + pO.Fh(exc));
      }
    }
  }

  /// <summary>
  /// Creates a sheet with the first free SheetN name and an id one above the highest. A position
  /// outside the list appends; a valid one inserts there. When the insert lands on currentSheet,
  /// that position now holds the new sheet, so its range is recomputed.
  /// </summary>
  public WSI GR(int index) {
    WSI sheet = new WSI(this, NextSheetName(), NextSheetId());
    if (index < 0 || index >= q()) {
      sheets.Add((object)sheet);
    } else {
      sheets.V((object)sheet, index);
      if (index == currentSheet) {
        this.R().R(requestedRange, currentRange);
      }
    }
    return sheet;
  }

  /// <summary>
  /// Refuses to remove the only sheet (error 513). formulas.d gets the sheet's id before removal.
  /// Then currentSheet is clamped: with 3 sheets and current 2, removing position 2 leaves current
  /// 1. An activeTab past the end goes back to 0.
  /// </summary>
  public void GS(int index) {
    if (q() <= 1) {
      throw new WWf(513, "A workbook must contain at least one visible worksheet.");
    }
    formulas.d((this.R(index)).n());
    sheets.T(index);
    if (currentSheet >= q()) {
      currentSheet = sheets.O() - 1;
    }
    this.R().R(requestedRange, currentRange);
    if (activeTab >= q()) {
      activeTab = 0;
    }
  }

  /// <summary>
  /// Passes the current sheet to Ps of the sheet at the given position; out-of-range positions do
  /// nothing.
  /// </summary>
  public void GK(int index) {
    WSI current = this.R();
    if (index < sheets.O() && index >= 0) {
      WSI target = (WSI)(sheets.C(index));
      target.Ps(current);
    }
  }

  /// <summary>
  /// Takes a reference of the form sheet!range. Null, empty, or text that does not split into
  /// exactly two parts returns with no effect. The sheet is found by name and then by id, and the
  /// range is parsed by WcI.G. The source sheet's E runs only when range.S() holds and the sheet
  /// exists.
  /// </summary>
  public void Ge(string reference) {
    if (reference == null || (reference.Length == 0)) {
      return;
    }
    string[] parts = cuZ.q(reference, "!");
    if ((parts.Length != 2)) {
      return;
    }
    WSI source = m(to(parts[0]));
    WcI range = new WcI(0, 0);
    WcI.G(parts[1], range);
    if (range.S() && source != null) {
      source.E(this.R(), currentRange, range);
    }
  }

  // Writes the Defined Names Array
  private void WriteDefinedNames(ckS output, bool option) {
    cup names = new cup();
    cup refersTo = new cup();
    cup sheetIds = new cup();
    // formulas.l fills three parallel lists with one entry per name, and the option goes in as its
    // fourth argument. BuildWorkbookXml passes false and the reader's rebuild passes true. No
    // definedNames element is written when the list is empty.
    formulas.l(names, refersTo, sheetIds, option, false);

    if (!names.j()) {
      output.Mg("<definedNames>");
      for (int index = 0; index < names.O(); index++) {
        string localSheet = "";
        // localSheetId is added only when pO.YF is false for that entry; names and references are
        // escaped through WSd.PD.
        if (!pO.YF((string)sheetIds.C(index))) {
          localSheet = "localSheetId=\"" + sheetIds.C(index).ToString() + "\" ";
        }
        output.Mg("<definedName " + localSheet + "name=\"" + WSd.PD((string)names.C(index)) + "\">" + WSd.PD((string)refersTo.C(index)) + "</definedName>");
      }
      output.Mg("</definedNames>");
    }
  }

  /// <summary>
  /// refMode R1C1 and date1904 come from flags the reader set on formulas; defaultThemeVersion is
  /// left out while it is 0.
  /// </summary>
  private string BuildWorkbookXml() {
    ckS definedNames = new ckS();
    WriteDefinedNames(definedNames, false);
    string calcPr = "<calcPr calcId=\"" + calcId + "\"";
    if (formulas.dvp) {
      calcPr += " refMode=\"R1C1\"";
    }
    calcPr += "/>";
    string workbookPr = "<workbookPr ";
    if (formulas.dvo) {
      workbookPr += "date1904=\"1\" ";
    }
    if (defaultThemeVersion != 0) {
      workbookPr += "defaultThemeVersion=\"" + defaultThemeVersion + "\"";
    }
    workbookPr += "/>";
    // If the active tab points at a sheet whose m() is false, which BuildSheetsXml writes with
    // state hidden, activeTab moves to the first sheet with m() true and keeps that value. If
    // there is none, it stays as it was.
    if (!(this.R(activeTab).m())) {
      for (int index = 0; index < sheets.O(); index++) {
        if (this.R(index).m()) {
          activeTab = index;
          break;
        }
      }
    }
    return "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x15\" xmlns:x15=\"http://schemas.microsoft.com/office/spreadsheetml/2010/11/main\">\r\n" +
      "  <fileVersion appName=\"xl\" lastEdited=\"5\" lowestEdited=\"5\" rupBuild=\"9303\" />\r\n" +
      workbookPr +
      "  <bookViews>\r\n" +
      "    <workbookView xWindow=\"480\" yWindow=\"120\" windowWidth=\"27795\" windowHeight=\"12585\" activeTab=\"" + activeTab + "\"/>\r\n" +
      "  </bookViews>\r\n" +
      "  <sheets>\r\n" + BuildSheetsXml() + "  </sheets>\r\n" +
      definedNames.ToString() +
      calcPr +
      this.BuildPivotCachesXml() +
      "</workbook>";
  }

  /// <summary>
  /// sheetId and r:id are both the position plus 1, e.g. rId3 for position 2, which is how
  /// BuildWorkbookRelationships and Gm number the sheet parts; the sheets' own n() ids are not
  /// written here.
  /// </summary>
  private string BuildSheetsXml() {
    string xml = "";
    for (int index = 0; index < sheets.O(); index++) {
      xml += WSd.A("<sheet name=\"{0}\" sheetId=\"{1}\" {2} r:id=\"rId{1}\"/>", WSd.PD(this.R(index).K()), WSd.A(index + 1), this.R(index).m() ? "" : "state=\"hidden\"");
    }
    return xml;
  }

  /// <summary>
  /// Pivot relationship ids start after the sheet ids: with 3 sheets and 2 pivots they are rId4 and
  /// rId5, matching BuildWorkbookRelationships. An empty pivot list gives an empty string.
  /// </summary>
  private string BuildPivotCachesXml() {
    ckS xml = new ckS();
    int count = pivots.O();
    if (count > 0) {
      xml.Mg("<pivotCaches>");
      int offset = sheets.O();
      for (int index = 0; index < count; index++) {
        xml.Mg(WSd.A("<pivotCache cacheId=\"{0}\" r:id=\"rId{1}\"/>", WSd.PD(((WWh)(pivots.C(index))).R()), WSd.A(index + 1 + offset)));
      }
      xml.Mg("</pivotCaches>");
    }
    return xml.ToString();
  }

  /// <summary>
  /// The creator field is the only variable part; the created and modified timestamps are fixed
  /// strings.
  /// </summary>
  private string BuildCoreXml() {
    string xml = "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:dcterms=\"http://purl.org/dc/terms/\" xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
        "  <dc:creator>" + creator + "</dc:creator>\r\n" +
        "  <cp:lastModifiedBy></cp:lastModifiedBy>\r\n" +
        "  <dcterms:created xsi:type=\"dcterms:W3CDTF\">2006-09-13T11:21:51Z</dcterms:created>\r\n" +
        "  <dcterms:modified xsi:type=\"dcterms:W3CDTF\">2006-09-13T11:21:55Z</dcterms:modified>\r\n" +
        "</cp:coreProperties>";
    return xml;
  }

  /// <summary>
  /// The sheet count appears in the heading pair and as the vector size. It must equal the number
  /// of lpstr entries from BuildSheetTitlesXml, which holds because both come from the same list.
  /// </summary>
  private string BuildAppXml() {
    string xml = "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/extended-properties\" xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\">\r\n" +
    "  <Application>Microsoft Excel</Application>\r\n" +
    "  <DocSecurity>0</DocSecurity>\r\n" +
    "  <ScaleCrop>false</ScaleCrop>\r\n" +
    "  <HeadingPairs>\r\n" +
    "    <vt:vector size=\"2\" baseType=\"variant\">\r\n" +
    "      <vt:variant>\r\n" +
    "        <vt:lpstr>Worksheets</vt:lpstr>\r\n" +
    "      </vt:variant>\r\n" +
    "      <vt:variant>\r\n" +
    "        <vt:i4>" + q() + "</vt:i4>\r\n" +
    "      </vt:variant>\r\n" +
    "    </vt:vector>\r\n" +
    "  </HeadingPairs>\r\n" +
    "  <TitlesOfParts>\r\n" +
    "    <vt:vector size=\"" + q() + "\" baseType=\"lpstr\">\r\n" +
    BuildSheetTitlesXml() +
    "    </vt:vector>\r\n" +
    "  </TitlesOfParts>\r\n" +
    "  <LinksUpToDate>false</LinksUpToDate>\r\n" +
    "  <SharedDoc>false</SharedDoc>\r\n" +
    "  <HyperlinksChanged>false</HyperlinksChanged>\r\n" +
    "  <AppVersion>14.0300</AppVersion>\r\n" +
    "</Properties>";
    return xml;
  }

  private string BuildSheetTitlesXml() {
    string xml = "";
    for (int index = 0; index < sheets.O(); index++) {
      xml += WSd.A("<vt:lpstr>{0}</vt:lpstr>", WSd.PD(this.R(index).K()));
    }
    return xml;
  }

  /// <summary>
  /// The fixed ids rId1 to rId3 here are independent of the ids in workbook.xml.rels.
  /// </summary>
  private string BuildRootRelsXml() {
    string a = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n" +
        "  <Relationship Id=\"rId3\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties\" Target=\"docProps/app.xml\" />\r\n" +
        "  <Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties\" Target=\"docProps/core.xml\" />\r\n" +
        "  <Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\" />\r\n" +
        "</Relationships>";
    return a;
  }

  /// <summary>
  /// Sets the sheet's Pu option, then writes with G's flag false; partial saves call G with true
  /// instead.
  /// </summary>
  private string BuildSheetXml(int index) {
    ckS output = new ckS();
    this.R(index).Pu(sheetWriteOption);
    this.R(index).G(output, false);
    string xml = output.ToString();
    return xml;
  }

  private string BuildWorkbookRelsXml() {
    string a = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n" + this.BuildWorkbookRelationships() + "</Relationships>";
    return a;
  }

  /// <summary>
  /// One running counter numbers every relationship: sheets first, then pivots, then styles, theme
  /// and shared strings. With 3 sheets and 2 pivots, rId1 to rId3 are sheets, rId4 and rId5 pivot
  /// definitions, rId6 styles, rId7 theme and rId8 sharedStrings.
  /// </summary>
  private string BuildWorkbookRelationships() {
    ckS xml = new ckS();
    int index = 0;
    for (; index < sheets.O(); index++) {
      xml.Mg(WSd.A("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet{0}.xml\"/>", WSd.A((index + 1))));
    }
    for (int pivotIndex = 0; pivotIndex < pivots.O(); pivotIndex++) {
      WWh pivot = (WWh)(pivots.C(pivotIndex));
      xml.Mg(WSd.A("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotCacheDefinition\" Target=\"pivotCache/{1}\"/>", WSd.A((index + 1)), WSd.PD(pivot.m())));
      index++;
    }
    xml.Mg(WSd.A("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\" />", WSd.A((index + 1))));
    index++;
    xml.Mg(WSd.A("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme\" Target=\"theme/theme1.xml\" />", WSd.A((index + 1))));
    index++;
    xml.Mg(WSd.A("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings\" Target=\"sharedStrings.xml\" />", WSd.A((index + 1))));
    return xml.ToString();
  }

  /// <summary>
  /// The four typefaces for the Jpan, Hang, Hans and Hant scripts are built by pO.FM from byte
  /// arrays and used in both the major and minor font lists; every other value is a fixed string.
  /// </summary>
  private string BuildDefaultThemeXml() {
    string japaneseFont = pO.FM(new byte[] { 239, 188, 173, 239, 188, 179, 32, 239, 188, 176, 227, 130, 180, 227, 130, 183, 227, 131, 131, 227, 130, 175 });
    string koreanFont = pO.FM(new byte[] { 235, 167, 145, 236, 157, 128, 32, 234, 179, 160, 235, 148, 149 });
    string simplifiedChineseFont = pO.FM(new byte[] { 229, 174, 139, 228, 189, 147 });
    string traditionalChineseFont = pO.FM(new byte[] { 230, 150, 176, 231, 180, 176, 230, 152, 142, 233, 171, 148 });

    string xml =
        "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office Theme\">\r\n" +
        "  <a:themeElements>\r\n" +
        "    <a:clrScheme name=\"Office\">\r\n" +
        "      <a:dk1>\r\n" +
        "        <a:sysClr val=\"windowText\" lastClr=\"000000\" />\r\n" +
        "      </a:dk1>\r\n" +
        "      <a:lt1>\r\n" +
        "        <a:sysClr val=\"window\" lastClr=\"FFFFFF\" />\r\n" +
        "      </a:lt1>\r\n" +
        "      <a:dk2>\r\n" +
        "        <a:srgbClr val=\"1F497D\" />\r\n" +
        "      </a:dk2>\r\n" +
        "      <a:lt2>\r\n" +
        "        <a:srgbClr val=\"EEECE1\" />\r\n" +
        "      </a:lt2>\r\n" +
        "      <a:accent1>\r\n" +
        "        <a:srgbClr val=\"4F81BD\" />\r\n" +
        "      </a:accent1>\r\n" +
        "      <a:accent2>\r\n" +
        "        <a:srgbClr val=\"C0504D\" />\r\n" +
        "      </a:accent2>\r\n" +
        "      <a:accent3>\r\n" +
        "        <a:srgbClr val=\"9BBB59\" />\r\n" +
        "      </a:accent3>\r\n" +
        "      <a:accent4>\r\n" +
        "        <a:srgbClr val=\"8064A2\" />\r\n" +
        "      </a:accent4>\r\n" +
        "      <a:accent5>\r\n" +
        "        <a:srgbClr val=\"4BACC6\" />\r\n" +
        "      </a:accent5>\r\n" +
        "      <a:accent6>\r\n" +
        "        <a:srgbClr val=\"F79646\" />\r\n" +
        "      </a:accent6>\r\n" +
        "      <a:hlink>\r\n" +
        "        <a:srgbClr val=\"0000FF\" />\r\n" +
        "      </a:hlink>\r\n" +
        "      <a:folHlink>\r\n" +
        "        <a:srgbClr val=\"800080\" />\r\n" +
        "      </a:folHlink>\r\n" +
        "    </a:clrScheme>\r\n" +
        "    <a:fontScheme name=\"Office\">\r\n" +
        "      <a:majorFont>\r\n" +
        "        <a:latin typeface=\"Cambria\" />\r\n" +
        "        <a:ea typeface=\"\" />\r\n" +
        "        <a:cs typeface=\"\" />\r\n" +
        "        <a:font script=\"Jpan\" typeface=\"" + japaneseFont + "\" />\r\n" +
        "        <a:font script=\"Hang\" typeface=\"" + koreanFont + "\" />\r\n" +
        "        <a:font script=\"Hans\" typeface=\"" + simplifiedChineseFont + "\" />\r\n" +
        "        <a:font script=\"Hant\" typeface=\"" + traditionalChineseFont + "\" />\r\n" +
        "        <a:font script=\"Arab\" typeface=\"Times New Roman\" />\r\n" +
        "        <a:font script=\"Hebr\" typeface=\"Times New Roman\" />\r\n" +
        "        <a:font script=\"Thai\" typeface=\"Tahoma\" />\r\n" +
        "        <a:font script=\"Ethi\" typeface=\"Nyala\" />\r\n" +
        "        <a:font script=\"Beng\" typeface=\"Vrinda\" />\r\n" +
        "        <a:font script=\"Gujr\" typeface=\"Shruti\" />\r\n" +
        "        <a:font script=\"Khmr\" typeface=\"MoolBoran\" />\r\n" +
        "        <a:font script=\"Knda\" typeface=\"Tunga\" />\r\n" +
        "        <a:font script=\"Guru\" typeface=\"Raavi\" />\r\n" +
        "        <a:font script=\"Cans\" typeface=\"Euphemia\" />\r\n" +
        "        <a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\" />\r\n" +
        "        <a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\" />\r\n" +
        "        <a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\" />\r\n" +
        "        <a:font script=\"Thaa\" typeface=\"MV Boli\" />\r\n" +
        "        <a:font script=\"Deva\" typeface=\"Mangal\" />\r\n" +
        "        <a:font script=\"Telu\" typeface=\"Gautami\" />\r\n" +
        "        <a:font script=\"Taml\" typeface=\"Latha\" />\r\n" +
        "        <a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\" />\r\n" +
        "        <a:font script=\"Orya\" typeface=\"Kalinga\" />\r\n" +
        "        <a:font script=\"Mlym\" typeface=\"Kartika\" />\r\n" +
        "        <a:font script=\"Laoo\" typeface=\"DokChampa\" />\r\n" +
        "        <a:font script=\"Sinh\" typeface=\"Iskoola Pota\" />\r\n" +
        "        <a:font script=\"Mong\" typeface=\"Mongolian Baiti\" />\r\n" +
        "        <a:font script=\"Viet\" typeface=\"Times New Roman\" />\r\n" +
        "        <a:font script=\"Uigh\" typeface=\"Microsoft Uighur\" />\r\n" +
        "        <a:font script=\"Geor\" typeface=\"Sylfaen\" />\r\n" +
        "      </a:majorFont>\r\n" +
        "      <a:minorFont>\r\n" +
        "        <a:latin typeface=\"Calibri\" />\r\n" +
        "        <a:ea typeface=\"\" />\r\n" +
        "        <a:cs typeface=\"\" />\r\n" +
        "        <a:font script=\"Jpan\" typeface=\"" + japaneseFont + "\" />\r\n" +
        "        <a:font script=\"Hang\" typeface=\"" + koreanFont + "\" />\r\n" +
        "        <a:font script=\"Hans\" typeface=\"" + simplifiedChineseFont + "\" />\r\n" +
        "        <a:font script=\"Hant\" typeface=\"" + traditionalChineseFont + "\" />\r\n" +
        "        <a:font script=\"Arab\" typeface=\"Arial\" />\r\n" +
        "        <a:font script=\"Hebr\" typeface=\"Arial\" />\r\n" +
        "        <a:font script=\"Thai\" typeface=\"Tahoma\" />\r\n" +
        "        <a:font script=\"Ethi\" typeface=\"Nyala\" />\r\n" +
        "        <a:font script=\"Beng\" typeface=\"Vrinda\" />\r\n" +
        "        <a:font script=\"Gujr\" typeface=\"Shruti\" />\r\n" +
        "        <a:font script=\"Khmr\" typeface=\"DaunPenh\" />\r\n" +
        "        <a:font script=\"Knda\" typeface=\"Tunga\" />\r\n" +
        "        <a:font script=\"Guru\" typeface=\"Raavi\" />\r\n" +
        "        <a:font script=\"Cans\" typeface=\"Euphemia\" />\r\n" +
        "        <a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\" />\r\n" +
        "        <a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\" />\r\n" +
        "        <a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\" />\r\n" +
        "        <a:font script=\"Thaa\" typeface=\"MV Boli\" />\r\n" +
        "        <a:font script=\"Deva\" typeface=\"Mangal\" />\r\n" +
        "        <a:font script=\"Telu\" typeface=\"Gautami\" />\r\n" +
        "        <a:font script=\"Taml\" typeface=\"Latha\" />\r\n" +
        "        <a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\" />\r\n" +
        "        <a:font script=\"Orya\" typeface=\"Kalinga\" />\r\n" +
        "        <a:font script=\"Mlym\" typeface=\"Kartika\" />\r\n" +
        "        <a:font script=\"Laoo\" typeface=\"DokChampa\" />\r\n" +
        "        <a:font script=\"Sinh\" typeface=\"Iskoola Pota\" />\r\n" +
        "        <a:font script=\"Mong\" typeface=\"Mongolian Baiti\" />\r\n" +
        "        <a:font script=\"Viet\" typeface=\"Arial\" />\r\n" +
        "        <a:font script=\"Uigh\" typeface=\"Microsoft Uighur\" />\r\n" +
        "        <a:font script=\"Geor\" typeface=\"Sylfaen\" />\r\n" +
        "      </a:minorFont>\r\n" +
        "    </a:fontScheme>\r\n" +
        "    <a:fmtScheme name=\"Office\">\r\n" +
        "      <a:fillStyleLst>\r\n" +
        "        <a:solidFill>\r\n" +
        "          <a:schemeClr val=\"phClr\" />\r\n" +
        "        </a:solidFill>\r\n" +
        "        <a:gradFill rotWithShape=\"1\">\r\n" +
        "          <a:gsLst>\r\n" +
        "            <a:gs pos=\"0\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"50000\" />\r\n" +
        "                <a:satMod val=\"300000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"35000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"37000\" />\r\n" +
        "                <a:satMod val=\"300000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"100000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"15000\" />\r\n" +
        "                <a:satMod val=\"350000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "          </a:gsLst>\r\n" +
        "          <a:lin ang=\"16200000\" scaled=\"1\" />\r\n" +
        "        </a:gradFill>\r\n" +
        "        <a:gradFill rotWithShape=\"1\">\r\n" +
        "          <a:gsLst>\r\n" +
        "            <a:gs pos=\"0\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:shade val=\"51000\" />\r\n" +
        "                <a:satMod val=\"130000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"80000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:shade val=\"93000\" />\r\n" +
        "                <a:satMod val=\"130000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"100000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:shade val=\"94000\" />\r\n" +
        "                <a:satMod val=\"135000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "          </a:gsLst>\r\n" +
        "          <a:lin ang=\"16200000\" scaled=\"0\" />\r\n" +
        "        </a:gradFill>\r\n" +
        "      </a:fillStyleLst>\r\n" +
        "      <a:lnStyleLst>\r\n" +
        "        <a:ln w=\"9525\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n" +
        "          <a:solidFill>\r\n" +
        "            <a:schemeClr val=\"phClr\">\r\n" +
        "              <a:shade val=\"95000\" />\r\n" +
        "              <a:satMod val=\"105000\" />\r\n" +
        "            </a:schemeClr>\r\n" +
        "          </a:solidFill>\r\n" +
        "          <a:prstDash val=\"solid\" />\r\n" +
        "        </a:ln>\r\n" +
        "        <a:ln w=\"25400\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n" +
        "          <a:solidFill>\r\n" +
        "            <a:schemeClr val=\"phClr\" />\r\n" +
        "          </a:solidFill>\r\n" +
        "          <a:prstDash val=\"solid\" />\r\n" +
        "        </a:ln>\r\n" +
        "        <a:ln w=\"38100\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n" +
        "          <a:solidFill>\r\n" +
        "            <a:schemeClr val=\"phClr\" />\r\n" +
        "          </a:solidFill>\r\n" +
        "          <a:prstDash val=\"solid\" />\r\n" +
        "        </a:ln>\r\n" +
        "      </a:lnStyleLst>\r\n" +
        "      <a:effectStyleLst>\r\n" +
        "        <a:effectStyle>\r\n" +
        "          <a:effectLst>\r\n" +
        "            <a:outerShdw blurRad=\"40000\" dist=\"20000\" dir=\"5400000\" rotWithShape=\"0\">\r\n" +
        "              <a:srgbClr val=\"000000\">\r\n" +
        "                <a:alpha val=\"38000\" />\r\n" +
        "              </a:srgbClr>\r\n" +
        "            </a:outerShdw>\r\n" +
        "          </a:effectLst>\r\n" +
        "        </a:effectStyle>\r\n" +
        "        <a:effectStyle>\r\n" +
        "          <a:effectLst>\r\n" +
        "            <a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">\r\n" +
        "              <a:srgbClr val=\"000000\">\r\n" +
        "                <a:alpha val=\"35000\" />\r\n" +
        "              </a:srgbClr>\r\n" +
        "            </a:outerShdw>\r\n" +
        "          </a:effectLst>\r\n" +
        "        </a:effectStyle>\r\n" +
        "        <a:effectStyle>\r\n" +
        "          <a:effectLst>\r\n" +
        "            <a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">\r\n" +
        "              <a:srgbClr val=\"000000\">\r\n" +
        "                <a:alpha val=\"35000\" />\r\n" +
        "              </a:srgbClr>\r\n" +
        "            </a:outerShdw>\r\n" +
        "          </a:effectLst>\r\n" +
        "          <a:scene3d>\r\n" +
        "            <a:camera prst=\"orthographicFront\">\r\n" +
        "              <a:rot lat=\"0\" lon=\"0\" rev=\"0\" />\r\n" +
        "            </a:camera>\r\n" +
        "            <a:lightRig rig=\"threePt\" dir=\"t\">\r\n" +
        "              <a:rot lat=\"0\" lon=\"0\" rev=\"1200000\" />\r\n" +
        "            </a:lightRig>\r\n" +
        "          </a:scene3d>\r\n" +
        "          <a:sp3d>\r\n" +
        "            <a:bevelT w=\"63500\" h=\"25400\" />\r\n" +
        "          </a:sp3d>\r\n" +
        "        </a:effectStyle>\r\n" +
        "      </a:effectStyleLst>\r\n" +
        "      <a:bgFillStyleLst>\r\n" +
        "        <a:solidFill>\r\n" +
        "          <a:schemeClr val=\"phClr\" />\r\n" +
        "        </a:solidFill>\r\n" +
        "        <a:gradFill rotWithShape=\"1\">\r\n" +
        "          <a:gsLst>\r\n" +
        "            <a:gs pos=\"0\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"40000\" />\r\n" +
        "                <a:satMod val=\"350000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"40000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"45000\" />\r\n" +
        "                <a:shade val=\"99000\" />\r\n" +
        "                <a:satMod val=\"350000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"100000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:shade val=\"20000\" />\r\n" +
        "                <a:satMod val=\"255000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "          </a:gsLst>\r\n" +
        "          <a:path path=\"circle\">\r\n" +
        "            <a:fillToRect l=\"50000\" t=\"-80000\" r=\"50000\" b=\"180000\" />\r\n" +
        "          </a:path>\r\n" +
        "        </a:gradFill>\r\n" +
        "        <a:gradFill rotWithShape=\"1\">\r\n" +
        "          <a:gsLst>\r\n" +
        "            <a:gs pos=\"0\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:tint val=\"80000\" />\r\n" +
        "                <a:satMod val=\"300000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "            <a:gs pos=\"100000\">\r\n" +
        "              <a:schemeClr val=\"phClr\">\r\n" +
        "                <a:shade val=\"30000\" />\r\n" +
        "                <a:satMod val=\"200000\" />\r\n" +
        "              </a:schemeClr>\r\n" +
        "            </a:gs>\r\n" +
        "          </a:gsLst>\r\n" +
        "          <a:path path=\"circle\">\r\n" +
        "            <a:fillToRect l=\"50000\" t=\"50000\" r=\"50000\" b=\"50000\" />\r\n" +
        "          </a:path>\r\n" +
        "        </a:gradFill>\r\n" +
        "      </a:bgFillStyleLst>\r\n" +
        "    </a:fmtScheme>\r\n" +
        "  </a:themeElements>\r\n" +
        "  <a:objectDefaults />\r\n" +
        "  <a:extraClrSchemeLst />\r\n" +
        "</a:theme>";
    return xml;
  }

  /// <summary>
  /// Only sheets with h() true are written, using G with flag true, back to the same part path Gh
  /// resolves from their r:id. Shared strings and styles then replace their parts. Errors in the
  /// try are wrapped in WWf; the archive.d call on xl/calcChain.xml sits outside it.
  /// </summary>
  private void WriteLoadedParts() {
    try {
      int index = 0;
      for (; index < sheets.O(); index++) {
        WSI sheet = (WSI)(sheets.C(index));
        if (sheet.h()) {
          ckS xml = new ckS();
          sheet.G(xml, true);
          string target = relationships.h(sheet.x());
          if (target.StartsWith("/")) {
            target = cuZ.l(target, 1);
          } else {
            target = "xl/" + target;
          }
          archive.b(target, pO.FE(xml.ToString()));
        }
      }
      archive.b("xl/sharedStrings.xml", pO.FE(sharedStrings.f()));
      archive.b("xl/styles.xml", pO.FE(styles.Y()));
    } catch (System.Exception exc) {
      throw new WWf(exc);
    }
    archive.d("xl/calcChain.xml");
  }

  /// <summary>
  /// Tries Sheet1 up to Sheet{q()+1} with exact name comparison and returns the first free name;
  /// sheets Sheet1 and Sheet3 give a limit of 3 and the result Sheet2.
  /// </summary>
  private string NextSheetName() {
    int limit = q() + 1;
    for (int number = 1; number <= limit; number++) {
      if (this.FindSheet("Sheet" + number) == null) {
        return "Sheet" + number;
      }
    }
    return "Sheet";
  }

  /// <summary>
  /// One above the highest id in use, so ids 1 and 4 give 5. An id freed by removing the
  /// highest-numbered sheet is issued again.
  /// </summary>
  private int NextSheetId() {
    int maxId = 0;
    for (int index = 0; index < q(); index++) {
      if (this.R(index).n() > maxId) {
        maxId = this.R(index).n();
      }
    }
    return maxId + 1;
  }

  /// <summary>
  /// Uses String.Equals, an ordinal case-sensitive comparison, unlike to(), which matches names
  /// with cuZ.U.
  /// </summary>
  private WSI FindSheet(string name) {
    int count = q();
    for (int index = 0; index < count; index++) {
      WSI sheet = (WSI)(sheets.C(index));
      if (sheet.K().Equals(name)) {
        return sheet;
      }
    }
    return null;
  }

  /// <summary>
  /// This accessor and the ones after it pass currentRange to the current sheet; call R(row,
  /// column, rows, columns) or O(int) first to change the range or sheet they see.
  /// </summary>
  public bool lv() {
    bool result = this.R().E(currentRange);
    return result;
  }

  public bool lC() {
    bool result = this.R().A(currentRange);
    return result;
  }

  public bool lt() {
    bool result = this.R().C(currentRange);
    return result;
  }

  public bool lG() {
    bool result = this.R().q(currentRange);
    return result;
  }

  public string lK() {
    string result = this.R().m(currentRange);
    return result;
  }

  public string lI() {
    string result = this.R().R(currentRange);
    return result;
  }

  public int lz() {
    int result = this.R().h(currentRange);
    return result;
  }

  public int Gp(int value) {
    int result = this.R().K(value);
    return result;
  }

  public void GU(int value) {
    this.R().O(currentRange, value);
  }

  public void GX(string value) {
    this.R().p(currentRange, value);
  }

  /// <summary>
  /// The value is stored with PF and then the sheet's TJ is called; GN does the same with PW.
  /// </summary>
  public void GL(int value) {
    WSI sheet = this.R();
    sheet.PF(value);
    sheet.TJ();
  }

  public void GN(int value) {
    WSI sheet = this.R();
    sheet.PW(value);
    sheet.TJ();
  }

  public void wm() {
    this.R().PL(currentRange);
  }

  public void wl() {
    this.R().PN(currentRange);
  }

  public int ww() {
    int result = this.R().A();
    return result;
  }

  public string GF(int index) {
    string a = this.R().G(index).O();
    return a;
  }

  public int GC(int index) {
    int a = this.R().Pv(index);
    return a;
  }

  public int Gb(int index) {
    int a = this.R().PJ(index);
    return a;
  }

  /// <summary>
  /// With deferRowOperations, the change is recorded on the sheet with x(first, count, 3) and
  /// nothing else moves until Gm. Otherwise formulas.j adjusts formulas for the sheet id before the
  /// sheet's d changes the rows, and the range is recomputed. ApplyDeferredRowOperations makes the
  /// same j and d calls, one row at a time, for each entry of PR(3).
  /// </summary>
  public void V(int first, int count) {
    if (deferRowOperations) {
      this.R().x(first, count, 3);
    } else {
      formulas.j(this.R().n(), first, count);
      this.R().d(first, count);
      this.R().R(requestedRange, currentRange);
    }
  }

  /// <summary>
  /// Same shape as V but with formulas.V and the sheet's h, recorded with V(first, count, 3) when
  /// deferred; ApplyDeferredRowOperations replays PI(3) entries with that same pair of calls.
  /// </summary>
  public void x(int first, int count) {
    if (deferRowOperations) {
      this.R().V(first, count, 3);
    } else {
      formulas.V(this.R().n(), first, count);
      this.R().h(first, count);
      this.R().R(requestedRange, currentRange);
    }
  }

  /// <summary>
  /// G and w always apply at once, whatever deferRowOperations says: formulas first, then the
  /// sheet, then the range refresh.
  /// </summary>
  public void G(int first, int count) {
    formulas.n(this.R().n(), first, count);
    this.R().w(first, count);
    this.R().R(requestedRange, currentRange);
  }

  public void w(int first, int count) {
    formulas.f(this.R().n(), first, count);
    this.R().C(first, count);
    this.R().R(requestedRange, currentRange);
  }

  public string wy() {
    string result = this.R().b(currentRange);
    return result;
  }

  /// <summary>
  /// Reads the formula stored for the top-left cell of currentRange (H, J), keyed by the current
  /// sheet's id.
  /// </summary>
  public string wq() {
    string formula;
    formula = formulas.E(this.R().n(), currentRange.H, currentRange.J);
    return formula;
  }

  /// <summary>
  /// Workbook-level names are tried first. Only when that lookup gives null or an empty string are
  /// the sheets' own names searched with cuZ.U, and PX of a matching entry is returned.
  /// </summary>
  public string Gd(string name) {
    string refersTo = formulas.T(name);
    if (refersTo == null || refersTo.Equals("")) {
      for (int index = 0; index < q(); index++) {
        WSI sheet = this.R(index);
        for (int nameIndex = 0; nameIndex < sheet.Ts(); nameIndex++) {
          string candidate = sheet.Pm(nameIndex);  // Name
          if (cuZ.U(candidate, name)) {
            refersTo = sheet.PX(nameIndex);  // RefersTo
            break;
          }
        }
      }
    }
    return refersTo;
  }

  /// <summary>
  /// Stores the same formula in every cell of currentRange, bounds inclusive, and calls Av on each;
  /// rows 2 to 3 by columns 1 to 2 touch four cells. A range whose L is below H or whose t is below
  /// J stores nothing.
  /// </summary>
  public void GQ(string formula) {
    int sheetId = this.R().n();
    for (int row = currentRange.H; row <= currentRange.L; row++) {
      for (int column = currentRange.J; column <= currentRange.t; column++) {
        formulas.S(sheetId, row, column, formula);
        this.R().Av(row, column);
      }
    }
  }

  public void GZ(string value) {
    formulas.i(value);
  }

  /// <summary>
  /// Accepts name=reference. Null or empty text, or text that cuZ.q does not split into exactly two
  /// parts, is ignored. The pair is added with null for the sheet id argument.
  /// </summary>
  public void yG(string definition) {
    if (definition == null || definition.Equals("")) {
      return;
    }

    string[] parts = cuZ.q(definition, "=");
    if (parts.Length == 2) {
      formulas.Y(parts[0], parts[1], true, null);
    }
  }

  /// <summary>
  /// Serialises defined names as entries joined by ';' with no trailing separator, e.g.
  /// Total=Sheet1!$A$1;Sheet2!Local=$B$2. An entry with a sheet id gets a sheet-name and '!'
  /// prefix: the id is converted by WSd.b and used as a position with tv. The prefix is added only
  /// when pO.YF is false for the name tv gives.
  /// </summary>
  public string wS() {
    ckS output = new ckS();
    cup names = new cup();
    cup refersTo = new cup();
    cup sheetIds = new cup();
    formulas.l(names, refersTo, sheetIds, false, true);
    for (int index = 0; index < names.O(); index++) {
      if (!pO.YF((string)(sheetIds.C(index)))) {
        string sheetName = tv(WSd.b((string)(sheetIds.C(index)), 0));
        if (!pO.YF(sheetName)) {
          output.Mg(sheetName);
          output.Mg("!");
        }
      }
      output.Mg((string)(names.C(index)));
      output.Mg("=");
      output.Mg((string)(refersTo.C(index)));
      if (index != names.O() - 1) {
        output.Mg(";");
      }
    }
    return output.ToString();
  }

  public void yA(bool value) {
    formulas.j(value);
  }

  public void yi(WcQ source) {
    formulas.b(source);
  }

  public void yh(bool value) {
    this.overwrite = value;
  }

  /// <summary>
  /// Renames the current sheet after checks that all throw error 515: null or empty, more than 31
  /// characters, any of / \ : ? * [ ], or an exact, case-sensitive match with another sheet's name.
  /// The current sheet is skipped in that check, so setting its own name again passes.
  /// </summary>
  public void ym(string name) {

    if (name == null || name.Equals("")) {
      throw new WWf(515, "Sheet name cannot be null or empty.");
    }
    if (name.Length > 31) {
      throw new WWf(515, "Sheet name cannot exceed 31 characters.");
    }
    if (name.Contains("/") || name.Contains("\\") || name.Contains(":") || name.Contains("?") || name.Contains("*") || name.Contains("[") || name.Contains("]")) {
      throw new WWf(515, "The sheet name must not contain any of the following characters: /\\:?*[]");
    }
    for (int index = 0; index < sheets.O(); index++) {
      if (index == currentSheet) { continue; }
      if (((WSI)(sheets.C(index))).K().Equals(name)) {
        throw new WWf(515, "A sheet with this name already exists.");
      }
    }

    this.R().Po(name);

  }

  public string wU() {
    string result = this.R().PC(currentRange);
    return result;
  }

  public void wN() {
    this.R().Pq(currentRange);
  }

  public bool wA() {
    bool result = this.R().PA(currentRange);
    return result;
  }

  public string wX() {
    string result = this.R().E();
    return result;
  }

  /// <summary>
  /// Does nothing unless deferRowOperations is set. For each sheet, PI(3) entries are replayed from
  /// last to first with formulas.V and h, then PR(3) entries the same way with formulas.j and d,
  /// each entry as a single row. The sheet then gets the shared range pair to recompute.
  /// </summary>
  private void ApplyDeferredRowOperations() {
    if (deferRowOperations) {
      for (int index = 0; index < sheets.O(); index++) {
        WSI sheet = ((WSI)(sheets.C(index)));
        cup deletedRows = sheet.PI(3);
        for (int position = deletedRows.O() - 1; position >= 0; position--) {
          int row = ((int)(deletedRows.C(position)));
          formulas.V(sheet.n(), row, 1);
          sheet.h(row, 1);
        }
        cup insertedRows = sheet.PR(3);
        for (int position = insertedRows.O() - 1; position >= 0; position--) {
          int row = ((int)(insertedRows.C(position)));
          formulas.j(sheet.n(), row, 1);
          sheet.d(row, 1);
        }
        sheet.R(requestedRange, currentRange);
      }
    }
  }

  /// <summary>
  /// Event handler on WcO: Wt runs at each element start and WP at each end. Besides setting
  /// workbook state, it captures the XML of a fixed set of top-level workbook elements in document
  /// order. These are kept as parallel name and text lists that i() replays.
  /// </summary>
  internal sealed class WorkbookReader : WcO {
    private WWX owner;
    private cup elementNames;
    private cup elementXml;

    public WorkbookReader(WWX workbook) : base() {
      this.owner = workbook;
      this.elementNames = new cup();
      this.elementXml = new cup();
    }

    /// <summary>
    /// Called from m() so each load starts with empty capture lists.
    /// </summary>
    public void U() {
      this.elementNames.Clear();
      this.elementXml.Clear();
    }

    /// <summary>
    /// sheet elements become WSI objects in document order, with names unescaped by WSd.Ph and ids
    /// from Int32.Parse, which throws on a missing or non-numeric sheetId. The r:id is kept with PD
    /// for relationship lookups, and state hidden calls Ph(false).
    /// </summary>
    protected internal override void Wt(string namespaceUri, string localName, string qualifiedName, bool flag) {
      if (localName.Equals("sheet")) {
        WSI sheet = new WSI(this.owner, WSd.Ph(this.d("name")), Int32.Parse(this.d("sheetId")));
        sheet.PD(this.d("id"));
        if (this.d("state").Equals("hidden")) {
          sheet.Ph(false);
        }
        this.owner.sheets.Add((object)sheet);
      } else if (localName.Equals("workbookView")) {
        try {
          this.owner.S(pO.Qw(this.d("activeTab"), 0));
        } catch (System.Exception exc) {
          throw new WWf(exc);
        }
      } else if (localName.Equals("workbookPr")) {
        // date1904 counts as set only for the values 1 or true, as matched by cuZ.U; anything else
        // clears the flag on formulas.
        bool date1904 = false;
        string date1904Value = this.d("date1904");
        if (cuZ.U(date1904Value, "1") || cuZ.U(date1904Value, "true")) {
          date1904 = true;
        }
        owner.formulas.dvo = date1904;

        string themeVersion = this.d("defaultThemeVersion");
        if (themeVersion != null && !themeVersion.Equals("")) {
          owner.defaultThemeVersion = Int32.Parse(themeVersion);
        }
      } else if (localName.Equals("calcPr")) {
        // Sets calcId and the R1C1 flag, and sets dvq when calcCompleted is absent or empty.
        owner.calcId = this.d("calcId");
        owner.formulas.dvp = this.d("refMode").Equals("R1C1");
        string calcCompleted = this.d("calcCompleted");
        if (calcCompleted == null || calcCompleted.Length <= 0) {
          owner.formulas.dvq = true;
        }
      } else if (localName.Equals("pivotCache")) {
        // cacheId and r:id are stored on a new WWh; Gt later resolves the r:id to the pivot's part
        // names.
        WWh pivot = new WWh();
        pivot.S(this.d("cacheId"));
        pivot.x(this.d("id"));
        owner.pivots.Add((object)pivot);
      }
      // This name list must match the one in WP: Y() is called when one of these elements starts,
      // and WP stores q() for it when it ends.
      if (localName.Equals("fileVersion") || localName.Equals("fileSharing") || localName.Equals("workbookPr") || localName.Equals("workbookProtection") || localName.Equals("bookViews") || localName.Equals("sheets") ||
          localName.Equals("functionGroups") || localName.Equals("externalReferences") || localName.Equals("definedNames") || localName.Equals("calcPr") || localName.Equals("oleSize") || localName.Equals("customWorkbookViews") ||
          localName.Equals("pivotCaches") || localName.Equals("smartTagPr") || localName.Equals("smartTagTypes") || localName.Equals("webPublishing") || localName.Equals("fileRecoveryPr") || localName.Equals("webPublishObjects")) {
        this.Y();
      }
    }

    protected internal override void WP(string namespaceUri, string localName, string qualifiedName, bool flag) {
      // definedName entries with hidden="1", or with a name starting with _xlnm., are skipped. The
      // rest go to formulas with the unescaped name and text and their localSheetId.
      if (localName.Equals("definedName")) {
        if (!("1".Equals(this.R("hidden")) || this.R("name").StartsWith("_xlnm."))) {
          this.owner.formulas.Y(WSd.Ph(this.R("name")), WSd.Ph(this.R()), true, this.R("localSheetId"));
        }
      } else if (localName.Equals("creator")) {
        this.owner.creator = this.R();
      }

      if (localName.Equals("fileVersion") || localName.Equals("fileSharing") || localName.Equals("workbookPr") || localName.Equals("workbookProtection") || localName.Equals("bookViews") || localName.Equals("sheets") ||
          localName.Equals("functionGroups") || localName.Equals("externalReferences") || localName.Equals("definedNames") || localName.Equals("calcPr") || localName.Equals("oleSize") || localName.Equals("customWorkbookViews") ||
          localName.Equals("pivotCaches") || localName.Equals("smartTagPr") || localName.Equals("smartTagTypes") || localName.Equals("webPublishing") || localName.Equals("fileRecoveryPr") || localName.Equals("webPublishObjects")) {
        this.elementNames.Add((object)localName);
        this.elementXml.Add((object)this.q());
      }
    }

    /// <summary>
    /// Rebuilds workbook.xml for partial saves from the captured elements in their original order.
    /// The definedNames element is regenerated from formulas by WriteDefinedNames(output, true)
    /// instead of using its captured text, so names changed after loading are written.
    /// </summary>
    public string i() {
      ckS output = new ckS();
      output.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
      output.Mg("<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x15\" xmlns:x15=\"http://schemas.microsoft.com/office/spreadsheetml/2010/11/main\">");
      for (int index = 0; index < (this.elementNames.O()); index++) {
        if (this.elementNames.C(index).Equals("definedNames")) {
          this.owner.WriteDefinedNames(output, true);
        } else {
          output.Mg((string)(this.elementXml.C(index)));
        }
      }
      output.Mg("</workbook>");
      return output.ToString();
    }
  }
}

}
