/*
 * Holds a spreadsheet workbook as a list of Worksheet objects together with shared strings,
 * styles, theme, content types, media and pivot cache parts, and moves it to and from a zip
 * package. LoadFromFile resets all state, hands the path to the package and feeds named parts
 * through WorkbookReader and the other part readers; these fill the sheet and pivot cache lists
 * that the per-sheet and per-cache loops then complete. SaveToFile either rewrites the loaded
 * parts in place or, when autoCalc is set, builds every part afresh with the Build methods, whose
 * relationship ids must agree across parts. Most editing calls act on the sheet at
 * currentSheetIndex and on selection, which MergeRange recomputes from selectionRequest after each
 * change that can shift cells or switch the current sheet.
 */
using System;

namespace App.Failures
{  
  /// <summary>
  /// Every Worksheet and the FormulaEngine is constructed with this instance as its owner, and the
  /// nested reader writes straight into its private fields during a load.
  /// </summary>
  internal class Workbook : SheetHost
  {    
    private string fileName = null;
    private ObjectList sheets = null;
    /// <summary>
    /// Position, not sheet id, of the tab written as activeTab in workbook.xml; set from
    /// workbookView on load, reset to 0 by RemoveSheet when it falls past the end, and moved by
    /// BuildWorkbookXml when it points at a hidden sheet.
    /// </summary>
    private int activeTab = 0;
    /// <summary>
    /// selectionRequest holds the inclusive bounds last set through SetSelection; selection is what
    /// MergeRange derives from it on the current sheet, and every selection query and edit reads
    /// selection, never selectionRequest.
    /// </summary>
    private CellRange2 selectionRequest = new CellRange2(0, 0);
    private CellRange2 selection = new CellRange2(0, 0);

    /// <summary>
    /// Position in sheets of the sheet most editing calls work on; RemoveSheet clamps it,
    /// SelectSheet range-checks it.
    /// </summary>
    private int currentSheetIndex = 0;
    /// <summary>
    /// Computed in the constructor from the static CellStyle2.gxc and again in LoadFromFile from
    /// the loaded default style; SetDpi alone does not recompute it.
    /// </summary>
    private int defaultColumnWidth;
    private FormulaEngine formulaEngine = null;
    private ZipPackageWriter package = null;
    /// <summary>
    /// Written into calcPr by BuildWorkbookXml and replaced by the calcId value read from
    /// workbook.xml.
    /// </summary>
    private string calcId = "125725";
    /// <summary>
    /// Written into dc:creator of docProps/core.xml and replaced by the creator element read from
    /// core.xml during a load.
    /// </summary>
    private string creator = "ExampleVendor";
    /// <summary>
    /// Read only when defaultColumnWidth is computed.
    /// </summary>
    private int dpi = 96;
    /// <summary>
    /// Consulted only on the autoCalc save path, where an existing target file raises error 514
    /// unless this is true.
    /// </summary>
    private bool overwrite = false;
    /// <summary>
    /// Selects both the load path (full sheet load versus relations only) and the save path
    /// (rebuild every part versus rewrite loaded parts).
    /// </summary>
    private bool autoCalc = true;
    /// <summary>
    /// The initial true is not pushed to reader, styles or sharedStrings; only SetProtected does
    /// that.
    /// </summary>
    private bool isProtected = true;
    private bool recalcEnabled = true;    
    /// <summary>
    /// Null until LoadFromFile creates it, so LoadSheetRelations, ReadSheetRelations and
    /// UpdateLoadedParts need a prior load to resolve sheet paths.
    /// </summary>
    private RelationshipReader relationships = null;
    private CellReader sharedStrings = null;
    private StyleSheet styles = null;
    private ContentTypesPart contentTypes = null;

    /// <summary>
    /// On the autoCalc load path, a true value makes LoadFromFile close the package input stream
    /// once every sheet has been loaded.
    /// </summary>
    private bool keepCalcChain = true;

    private bool keepExternalLinks = true;
    private bool useStreaming = false;
    /// <summary>
    /// Read only when sharedStrings.Advance runs in the constructor and in Reset, so a new value
    /// takes effect only after the next Reset or LoadFromFile.
    /// </summary>
    private int compressionLevel = 0;
    /// <summary>
    /// When true, InsertCells and DeleteCells only mark rows or columns with outline level 3, and
    /// RemoveOutlinedRanges applies those marks at save time.
    /// </summary>
    private bool trackHistory = false;
    /// <summary>
    /// Returned by GetCalcChain and written out in full by WriteAll during an autoCalc save.
    /// </summary>
    private MediaFileCollection mediaFiles = null;
    /// <summary>
    /// Filled from xl/theme/theme1.xml on load; when theme.d() reports true at save,
    /// BuildDefaultThemeXml supplies the theme instead.
    /// </summary>
    private StringSlot theme = null;

    /// <summary>
    /// A value of 0 leaves the defaultThemeVersion attribute out of workbookPr.
    /// </summary>
    private int themeVersion = 0;//defaultThemeVersion
    /// <summary>
    /// Passed to each sheet through SetHasDataValidation right before that sheet is serialized.
    /// </summary>
    private bool writeCachedValues = false;
    /// <summary>
    /// TextState entries in document order; their order fixes the rId numbers and cacheId list
    /// written to the workbook part.
    /// </summary>
    private ObjectList pivotCaches = null;
    private WorkbookReader reader = null;
    

    /// <summary>
    /// Creates the engine and every part holder before EnsureSheetCount(3), because InsertSheet
    /// builds Worksheets around this instance and reads the sheets list; the result is three
    /// sheets, Sheet1 to Sheet3, with ids 1 to 3.
    /// </summary>
    public Workbook()
    {      
      this.formulaEngine = new FormulaEngine(this);
      this.sheets = new ObjectList();
      this.sharedStrings = new CellReader();
      this.styles = new StyleSheet();
      this.package = new ZipPackageWriter();
      this.reader = new Workbook.WorkbookReader(this);
      this.theme = new StringSlot();
      this.contentTypes = new ContentTypesPart();
      this.mediaFiles = new MediaFileCollection();
      this.pivotCaches = new ObjectList();
      this.EnsureSheetCount(3);
      this.sharedStrings.Advance(compressionLevel);
      // Uses the default dpi of 96 since SetDpi cannot have run yet.
      this.defaultColumnWidth = CellUtil.R(CellStyle2.gxc.U(), (int)CellStyle2.gxc.p(), dpi);
      this.themeVersion = 0;
    }

    /// <summary>
    /// Empties the workbook completely, including the sheet list, so no sheet exists afterwards;
    /// LoadFromFile relies on the reader to add them again, and GetCurrentSheet has nothing to
    /// return until then.
    /// </summary>
    public void Reset()
    {
      this.formulaEngine.Reset();
      // Each sheet is passed through b() and each pivot cache through ClearAll before its list is
      // cleared.
      for (int i = 0; i < this.sheets.O(); i++)
        ((Worksheet)this.sheets.a(i)).b();
      this.sheets.Clear();
      this.currentSheetIndex = 0;
      this.sharedStrings.Reset();
      this.styles.Reset();
      this.theme.q();
      this.reader.Reset();
      // Finish runs before Advance, and Advance receives the current compressionLevel, matching
      // the constructor's order.
      this.package.Finish();
      this.sharedStrings.Advance(compressionLevel);
      for (int i = 0; i < this.pivotCaches.O(); i++)
        ((TextState)this.pivotCaches.a(i)).ClearAll();
      this.pivotCaches.Clear();
    }

    /// <summary>
    /// Despite the name, this only hands the stream to the package as its input stream.
    /// </summary>
    public void SetProtection(ByteStream stream)
    {
      this.package.SetInputStream(stream);
    }

    public void SetPackageFlag(bool value)
    {
      this.package.SetCloseStreamAfterCompress(value);
    }

    public void SetKeepCalcChain(bool value)
    {
      this.keepCalcChain = value;
    }

    public void SetWriteCachedValues(bool value)
    {
      this.writeCachedValues = value;
    }

    /// <summary>
    /// Returns the value configured through SetPackageFlag, read back from the package.
    /// </summary>
    public string GetPackageText()
    {
      string result = this.package.GetCloseStreamAfterCompress();
      return result;
    }

    public bool GetKeepCalcChain()
    {
      bool result = this.keepCalcChain;
      return result;
    }
    /*
     * Workbook Information
     */
    public int GetSheetCount()
    {
      int result = this.sheets.O();
      return result;
    }

    /// <summary>
    /// Returns the matching sheet's id from GetSheetIndex, not its position, or -1 when PathUtil.w
    /// matches no name; ApplyRangeStyle pairs this with FindSheetById.
    /// </summary>
    public int FindSheetIndex(string name)
    {
      for (int i = 0; i < this.GetSheetCount(); i++)
        if (PathUtil.w(name, this.GetSheet(i).GetName()))
          return this.GetSheet(i).GetSheetIndex();
      return -1;
    }

    /// <summary>
    /// Linear search on stored ids; returns null when no sheet carries sheetId.
    /// </summary>
    public Worksheet FindSheetById(int sheetId)
    {
      for (int i = 0; i < this.GetSheetCount(); i++)
        if (this.GetSheet(i).GetSheetIndex() == sheetId)
          return this.GetSheet(i);
      return null;
    }

    /// <summary>
    /// Takes a position; any index outside 0 to GetSheetCount() - 1 yields an empty string rather
    /// than an exception.
    /// </summary>
    public string GetSheetName(int index)
    {
      if (index >= 0 && index < this.GetSheetCount())
        return this.GetSheet(index).GetName();
      else
        return "";
    }

    /// <summary>
    /// Takes a sheet id; an unknown id yields an empty string.
    /// </summary>
    public string GetSheetNameById(int sheetId)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null)
        return sheet.GetName();
      else
        return "";
    }

    /// <summary>
    /// An unknown sheet id gives 0 rather than an error, as does GetSheetColumnCount below.
    /// </summary>
    public int GetSheetRowCount(int sheetId)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null)
        return sheet.GetRowCount();
      else
        return 0;
    }

    public int GetSheetColumnCount(int sheetId)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null)
        return sheet.GetColumnCount();
      else
        return 0;
    }

    /// <summary>
    /// Returns the raw cell value, except that a non-null value in a cell with style index 1 is run
    /// through CellUtil.p; when that returns true, number[0] comes back as a double instead of the
    /// stored object. The cast to string requires such a value to be a string.
    /// </summary>
    public object GetCellValue(int sheetId, int row, int column)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null && sheet.GetSheetIndex() == sheetId)
      {
        object value = sheet.GetCellValue(row, column);
        int styleIndex = sheet.GetStyleIndex(row, column);
        if (value != null && styleIndex == 1)
        {
          double[] number = new double[1];
          if (CellUtil.p((string)value, number))
            return number[0];
          else
            return value;
        }
        else
          return value;
      }

      return null;
    }

    public void SetCellText(int sheetId, int row, int column, string text)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null)
        sheet.SetCellValue(row, column, text);
    }

    /// <summary>
    /// Stores only a style index on the cell, not a value; style index 1 is the one GetCellValue
    /// checks before handing back a double.
    /// </summary>
    public void SetCellNumber(int sheetId, int row, int column, int styleIndex)
    {
      Worksheet sheet = this.FindSheetById(sheetId);
      if (sheet != null)
        sheet.SetCellStyleIndex(row, column, styleIndex);
    }

    public Worksheet GetSheet(int index)
    {
      Worksheet sheet = (Worksheet)this.sheets.a(index);
      return sheet;
    }
    
    public int GetActiveTab()
    {
      int result = this.activeTab;
      return result;
    }

    public int GetCurrentSheetIndex()
    {
      int result = this.currentSheetIndex;
      return result;
    }

    public int GetDpi()
    {
      int result = this.dpi;
      return result;
    }

    public int GetDefaultColumnWidth()
    {
      int result = this.defaultColumnWidth;
      return result;
    }

    public Worksheet GetCurrentSheet()
    {
      Worksheet result = this.GetSheet(this.currentSheetIndex);
      return result;
    }  
    
    public FormulaEngine GetFormulaEngine()
    {
      FormulaEngine result = this.formulaEngine;
      return result;
    }

    /// <summary>
    /// Reads the current sheet's GetShowNulls flag, the same flag SetCurrentSheetSelected writes.
    /// </summary>
    public bool IsCurrentCellLocked()
    {
      bool result = this.GetCurrentSheet().GetShowNulls();
      return result;
    }

    public bool GetAutoCalc()
    {
      bool result = this.autoCalc;
      return result;
    }

    public bool GetRecalcEnabled()
    {
      bool result = this.recalcEnabled;
      return result;
    }

    public bool IsProtected()
    {
      bool result = this.isProtected;
      return result;
    }

    public string GetCurrentFormula()
    {
      string result = this.GetCurrentSheet().GetValueKeys();
      return result;
    }

    public string GetCurrentDisplayText()
    {
      string result = this.GetCurrentSheet().GetDimensionRef();
      return result;
    }

    public CellReader GetSharedStrings()
    {
      CellReader result = this.sharedStrings;
      return result;
    }

    public StyleSheet GetStyles()
    {
      StyleSheet result = this.styles;
      return result;
    }

    public bool GetKeepExternalLinks()
    {
      bool result = this.keepExternalLinks;
      return result;
    }

    public bool GetUseStreaming()
    {
      bool result = this.useStreaming;
      return result;
    }

    /// <summary>
    /// Returns the media file collection that SaveToFile writes through WriteAll.
    /// </summary>
    public MediaFileCollection GetCalcChain()
    {
      MediaFileCollection result = this.mediaFiles;
      return result;
    }

    /// <summary>
    /// Stores any value without a range check; BuildWorkbookXml later reads the sheet at this
    /// position.
    /// </summary>
    public void SetActiveTab(int index)
    {
      this.activeTab = index;
    }

    /// <summary>
    /// Removes from the end while there are too many sheets and appends while there are too few,
    /// since InsertSheet appends when given GetSheetCount(). RemoveSheet refuses to drop the last
    /// sheet, so a count below 1 ends in error 513 once one sheet remains.
    /// </summary>
    public void EnsureSheetCount(int count)
    {
      while (count < this.GetSheetCount())
        this.RemoveSheet(this.GetSheetCount() - 1);

      while (count > this.GetSheetCount())
        this.InsertSheet(this.GetSheetCount());
    }    

    /// <summary>
    /// Rejects positions outside the list with error 505, then recomputes selection against the
    /// newly current sheet so selection queries reflect it.
    /// </summary>
    public void SelectSheet(int index)
    {
      if (index < 0 || index >= this.GetSheetCount())
        throw new ProcessingException(505, "Invalid sheet index.");
      this.currentSheetIndex = index;
      this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
    }

    /// <summary>
    /// Takes the column's existing style or a new CellStyle2 when it has none, passes it through wi
    /// with format, and stores it back on the column with FJ.
    /// </summary>
    public void SetCellString(int column, string format)
    {
      Worksheet sheet = this.GetCurrentSheet();
      CellStyle2 style = sheet.GetColumnStyle(column);
      if (style == null)
        style = new CellStyle2();
      style.wi(format);
      sheet.FJ(column, style);
    }

    public void SetCurrentSheetSelected(bool value)
    {
      this.GetCurrentSheet().SetShowNulls(value);
    }

    public void SetAutoCalc(bool value)
    {
      this.autoCalc = value;
    }

    public void SetRecalcEnabled(bool value)
    {
      this.recalcEnabled = value;
    }

    /// <summary>
    /// Pushes the flag to the reader, the style sheet and the shared string reader through their R
    /// methods, in that order.
    /// </summary>
    public void SetProtected(bool value)
    {
      this.isProtected = value;
      this.reader.R(value);
      this.styles.R(value);
      this.sharedStrings.R(value);
    }

    /// <summary>
    /// A null or empty path passes a null archive to ParseSource; otherwise a FileArchive over the
    /// path is created first.
    /// </summary>
    public void SetDefaultFormula(string path)
    {
      FileArchive archive = null; 
      if(path != null && path.Length > 0)
        archive = new FileArchive(path);
      this.formulaEngine.ParseSource((FormulaSource)archive);
    }

    public void SetDpi(int value)
    {
      this.dpi = value;
    }

    /// <summary>
    /// Returns the current sheet's IsRangeEmpty result for the merged selection.
    /// </summary>
    public bool IsSelectionMerged()
    {
      bool result = this.GetCurrentSheet().IsRangeEmpty(this.selection);
      return result;
    }

    public void SetKeepExternalLinks(bool value)
    {      
      this.keepExternalLinks = value;
    }

    public void SetUseStreaming(bool value)
    {
      this.useStreaming = value;
    }

    public void SetCompressionLevel(int value)
    {
      compressionLevel = value;
    }

    public void SetTrackHistory(bool value)
    {
      this.trackHistory = value;
    }

    /// <summary>
    /// Converts a start cell and counts into inclusive bounds: row 2, column 3, rowCount 4,
    /// columnCount 2 give rows 2 to 5 and columns 3 to 4. A count of 0 makes the last bound one
    /// less than the first.
    /// </summary>
    public void SetSelection(int row, int column, int rowCount, int columnCount)
    {
      this.selectionRequest.firstRow = row;
      this.selectionRequest.firstColumn = column;
      this.selectionRequest.lastRow = row + rowCount - 1;
      this.selectionRequest.lastColumn = column + columnCount - 1;
      this.selectionRequest.mergeState = 0;
      // The request is always resolved against the current sheet, so selection may differ from the
      // bounds stored above.
      this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
    }

    /// <summary>
    /// Loading runs in a fixed order: Reset, open the package, read workbook and core properties,
    /// relationships, shared strings, styles, content types and theme, then per-sheet and
    /// per-pivot-cache parts. The sheet and pivot cache loops need the lists the reader filled and
    /// the relationships read just before.
    /// </summary>
    public void LoadFromFile(string path)
    {

      this.Reset();
      this.fileName = path;
      this.relationships = new RelationshipReader();
      try
      {
        // Any ProcessingException from opening the package is rethrown as error 501 with the
        // original message appended.
        this.package.SaveAs(path);
      }
      catch (ProcessingException ex)
      {
        throw(new ProcessingException(501, "Error loading file: " + StringUtil2.mP(ex)));
      }      
      // The same reader handles both workbook.xml and core.xml; the first adds sheets and pivot
      // caches, the second supplies creator.
      this.reader.F(this.package.OpenProgressStream("xl/workbook.xml"));
      this.reader.F(this.package.OpenProgressStream("docProps/core.xml"));
      this.relationships.F(this.package.OpenProgressStream("xl/_rels/workbook.xml.rels"));
      this.sharedStrings.F(this.package.OpenProgressStream("xl/sharedStrings.xml"));
      this.styles.F(this.package.OpenProgressStream("xl/styles.xml"));
      this.contentTypes.F(this.package.OpenProgressStream("[Content_Types].xml"));
      this.theme.HHl(this.package.OpenProgressStream("xl/theme/theme1.xml"));

      // Recomputes the default column width from the loaded style sheet when it has a current
      // style, otherwise the earlier width stays.
      CellStyle2 defaultStyle = this.styles.GetCurrentStyle();
      if (defaultStyle != null)
        this.defaultColumnWidth = CellUtil.R(defaultStyle.U(), (int)defaultStyle.p(), dpi);

      // With autoCalc each sheet's own XML and its relationships are loaded; without it only the
      // relationships are read, and unloaded sheet parts are left in the package untouched.
      if (autoCalc)
        for (int i = 0; i < this.sheets.O(); i++)
          this.LoadSheetRelations(i);
      else
        for (int i = 0; i < this.sheets.O(); i++)
          this.ReadSheetRelations(i);

      if (autoCalc && keepCalcChain)
        this.package.CloseInputStream();

      // Each pivot cache's relationship id, stored with SetAuthor by the reader, is resolved to a
      // target, and the definition, its rels and its records are read into the three slots under
      // xl/pivotCache.
      for (int i = 0; i < this.pivotCaches.O(); i++)
      {
        TextState pivotCache = (TextState)this.pivotCaches.a(i);
        string target = this.relationships.GetTargetById(pivotCache.GetAuthor());
        string definitionName = PathUtil.K(target, target.LastIndexOf("/") + 1);
        pivotCache.SetSubject(definitionName);
        pivotCache.FirstSlot.HHl(this.package.OpenProgressStream("xl/pivotCache/" + definitionName));
        string relsName = definitionName + ".rels";
        pivotCache.SetKeywords(relsName);
        pivotCache.ThirdSlot.HHl(this.package.OpenProgressStream("xl/pivotCache/_rels/" + relsName));
        // For pivotCacheDefinition1.xml this gives pivotCacheRecords1.xml, and the rels name above
        // becomes pivotCacheDefinition1.xml.rels.
        string recordsName = definitionName.Replace("pivotCacheDefinition", "pivotCacheRecords");
        pivotCache.SetComment(recordsName);
        pivotCache.SecondSlot.HHl(this.package.OpenProgressStream("xl/pivotCache/" + recordsName));
      }    

    }

    /// <summary>
    /// Does nothing for an index outside the list or for a sheet that already reports IsLoaded. The
    /// sheet's relationship id, stored by the reader with SetTitle, is resolved to a package path.
    /// </summary>
    public void LoadSheetRelations(int index)
    {
      if (index > -1 && index < this.sheets.O())
      {
        Worksheet sheet = this.GetSheet(index);

        if (!sheet.IsLoaded())
        {
          string path = this.relationships.GetTargetById(sheet.GetTitle());
          // A target starting with a slash is passed to PathUtil.K with 1; any other target is
          // relative to xl/, so worksheets/sheet1.xml becomes xl/worksheets/sheet1.xml.
          if (path.StartsWith("/"))
            path = PathUtil.K(path, 1);
          else
            path = "xl/" + path;
          sheet.Load(this.package.OpenProgressStream(path));
          // The rels path always sits under xl/worksheets/_rels and keeps only the file name:
          // xl/worksheets/sheet1.xml gives xl/worksheets/_rels/sheet1.xml.rels.
          string relsPath = "xl/worksheets/_rels/" + PathUtil.K(path, path.LastIndexOf("/") + 1) + ".rels";
          sheet.LoadFromPackage(this.package, relsPath);
        }
      }
    }

    /// <summary>
    /// Same path handling as LoadSheetRelations, but the sheet XML itself is not read; only the
    /// relationship part is passed to LoadFromPackage.
    /// </summary>
    public void ReadSheetRelations(int index)
    {
      if (index > -1 && index < this.sheets.O())
      {
        Worksheet sheet = this.GetSheet(index);

        if (!sheet.IsLoaded())
        {
          string path = this.relationships.GetTargetById(sheet.GetTitle());
          if (path.StartsWith("/"))
            path = PathUtil.K(path, 1);
          else
            path = "xl/" + path;
          string relsPath = "xl/worksheets/_rels/" + PathUtil.K(path, path.LastIndexOf("/") + 1) + ".rels";
          sheet.LoadFromPackage(this.package, relsPath);
        }
      }
    }    

    /// <summary>
    /// Deferred row and column removals are applied first on both paths, so the written data never
    /// contains the level-3 markers.
    /// </summary>
    public void SaveToFile(string path)
    {
      this.RemoveOutlinedRanges();

      if (!autoCalc)
      {
        // Without autoCalc only parts of sheets that report IsLoaded, shared strings and styles
        // are rewritten in the existing package.
        this.UpdateLoadedParts();
        // workbook.xml is rewritten from the reader's recorded elements only when the engine holds
        // at least one defined name; other exceptions become a ProcessingException.
        if (this.formulaEngine.GetNameCount() > 0)
        {
          try
          {
            this.package.WriteFileEntry("xl/workbook.xml", StringUtil2.mU(this.reader.ToXml()));
          }
          catch (Exception ex)
          {
            throw new ProcessingException(ex);
          }
        }
      }
      else
      {
        // An empty or null path skips the existence check; error 514 is raised before the try
        // block, so it reaches the caller unwrapped.
        if (path != null && path.Length > 0)
        {
          TempFile file = new TempFile(path);
          if (file.w())
            if (!this.overwrite)
              throw(new ProcessingException(514, "The specified file exists and Overwrite is set to False."));
        }
        // Finish runs before SetOutputFile, mirroring Reset, so the package starts the new output
        // from a finished state.
        this.package.Finish();
        try
        {
          this.package.SetOutputFile(path);

          // Both are reset before any part is built and serialized only after every sheet, so the
          // shared strings and styles parts hold what the sheets contribute while being written.
          this.sharedStrings.Reset();
          this.styles.Reset();

          // BuildWorkbookXml may move activeTab to the first visible sheet as a side effect.
          this.package.AddEntry("xl/workbook.xml", StringUtil2.mU(this.BuildWorkbookXml()));

          this.package.AddEntry("docProps/app.xml", StringUtil2.mU(this.BuildAppPropertiesXml()));

          this.package.AddEntry("docProps/core.xml", StringUtil2.mU(this.BuildCorePropertiesXml()));

          this.package.AddEntry("_rels/.rels", StringUtil2.mU(this.BuildRootRelationshipsXml()));

          this.package.AddEntry("xl/_rels/workbook.xml.rels", StringUtil2.mU(this.BuildWorkbookRelationshipsXml()));

          // Content types are generated from the same sheets and pivot cache lists that the
          // workbook and relationship parts use, so counts agree.
          this.package.AddEntry("[Content_Types].xml", StringUtil2.mU(this.contentTypes.BuildXml(this.sheets, this.pivotCaches)));

          this.styles.EnsureDefaultStyles();             
          for (int i = 0; i < this.sheets.O(); i++)
          {
            Worksheet sheet = (Worksheet)this.sheets.a(i);
            // Sheet i is written as sheet{i+1}.xml, matching the worksheets/sheet{0}.xml targets
            // and rId{0} ids built by BuildRelationshipEntries.
            sheet.WriteRelationships(this.package, i + 1);
            this.package.AddEntry(CellUtil.x("xl/worksheets/sheet{0}.xml", new string[] { CellUtil.I(i + 1) }), StringUtil2.mU(this.BuildSheetXml(i)));
          }     

          // Each pivot cache part is written only when its slot's d() is false, under the file
          // names recorded during LoadFromFile.
          for (int i = 0; i < this.pivotCaches.O(); i++)
          {
            TextState pivotCache = (TextState)this.pivotCaches.a(i);
            if (!pivotCache.FirstSlot.d())
              this.package.AddEntry("xl/pivotCache/" + pivotCache.GetSubject(), StringUtil2.mU(pivotCache.FirstSlot.R()));
            if (!pivotCache.ThirdSlot.d())
              this.package.AddEntry("xl/pivotCache/_rels/" + pivotCache.GetKeywords(), StringUtil2.mU(pivotCache.ThirdSlot.R()));
            if (!pivotCache.SecondSlot.d())
              this.package.AddEntry("xl/pivotCache/" + pivotCache.GetComment(), StringUtil2.mU(pivotCache.SecondSlot.R()));
          }
          this.mediaFiles.WriteAll(this.package);
          this.package.AddEntry("xl/sharedStrings.xml", StringUtil2.mU(this.sharedStrings.GetCurrentText()));

          // When theme.d() is true the built-in default theme is written, otherwise theme.R().
          this.package.AddEntry("xl/theme/theme1.xml", StringUtil2.mU((this.theme.d() ? this.BuildDefaultThemeXml() : this.theme.R())));

          this.package.AddEntry("xl/styles.xml", StringUtil2.mU(this.styles.BuildXml()));

          // Any exception inside this block, including from CloseProgressStream, is rethrown as
          // error 507 with its message.
          this.package.CloseProgressStream();
        }
        catch (Exception ex)
        {
          throw new ProcessingException(507, "Save document error: " + StringUtil2.mP(ex));
        }
      }

    }

    /// <summary>
    /// A new sheet gets the first free SheetN name and an id one above the highest existing id. An
    /// index below 0 or at or past the end appends; otherwise the sheet goes to sheets.T with that
    /// index.
    /// </summary>
    public Worksheet InsertSheet(int index)
    {
      Worksheet sheet = new Worksheet(this, this.GetNewSheetName(), this.GetNextSheetId());
      if (index < 0 || index >= this.GetSheetCount())
      {
        this.sheets.Add((object)sheet);
      }
      else
      {
        this.sheets.T((object)sheet, index);
        // GetCurrentSheet resolves by position, so when the new sheet takes currentSheetIndex the
        // selection is recomputed against it.
        if (index == this.currentSheetIndex)
          this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
      }
      Worksheet result = sheet;
      return result;
    }

    /// <summary>
    /// Refuses with error 513 when one sheet or fewer remains. The index itself is not
    /// range-checked.
    /// </summary>
    public void RemoveSheet(int index)
    {
      if (this.GetSheetCount() <= 1)
        throw new ProcessingException(513, "A workbook must contain at least one visible worksheet.");
      // The sheet's formulas are removed from the engine by its id before the list entry is
      // removed, since GetSheet(index) needs the entry.
      this.formulaEngine.RemovePartition(this.GetSheet(index).GetSheetIndex());
      this.sheets.d(index);
      // When the current sheet was the last one, currentSheetIndex moves to the new last position;
      // with sheets 0 to 2 current at 2, removing 2 leaves it at 1.
      if (this.currentSheetIndex >= this.GetSheetCount())
        this.currentSheetIndex = this.sheets.O() - 1;
      this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
      // activeTab is not clamped but reset to the first tab once it is out of range.
      if (this.activeTab >= this.GetSheetCount())
        this.activeTab = 0;
    }

    /// <summary>
    /// Copies the current sheet's content over the sheet at index; an index outside the list is
    /// ignored.
    /// </summary>
    public void CopyCurrentSheetTo(int index)
    {
      Worksheet source = this.GetCurrentSheet();
      if (index < this.sheets.O() && index >= 0)
      {
        Worksheet target = (Worksheet)this.sheets.a(index);
        target.CopyFrom(source);
      }
    }

    /// <summary>
    /// Expects a reference such as Sheet2!B3 that PathUtil.j splits on "!" into exactly two parts;
    /// anything else is ignored. The sheet name is resolved to an id and then to a sheet, and the
    /// copy happens only for a known sheet and a single-cell range.
    /// </summary>
    public void ApplyRangeStyle(string reference)
    {
      if (reference == null || reference.Length == 0)
        return;
      string[] parts = PathUtil.j(reference, "!");
      if (parts.Length != 2)
        return;
      Worksheet sheet = this.FindSheetById(this.FindSheetIndex(parts[0]));
      CellRange2 range = new CellRange2(0, 0);
      CellRange2.ParseInto(parts[1], range);
      if (sheet != null && range.IsSingleCell())
        sheet.CopyDrawingRange(this.GetCurrentSheet(), this.selection, range);
    }

    /// <summary>
    /// CollectNames fills three parallel lists, so entry i of names, formulas and sheetIds
    /// describes one name. Nothing is written, not even the wrapper element, when names.L() is
    /// true.
    /// </summary>
    private void WriteDefinedNames(XmlBuilder builder, bool includeHidden)
    {
      ObjectList names = new ObjectList();
      ObjectList formulas = new ObjectList();
      ObjectList sheetIds = new ObjectList();
      this.formulaEngine.CollectNames(names, formulas, sheetIds, includeHidden, false);
      if (!names.L())
      {
        builder.Bn("<definedNames>");
        for (int i = 0; i < names.O(); i++)
        {
          string localSheet = "";
          // A sheet id that StringUtil2.TU rejects leaves out localSheetId, making the name
          // global.
          if (!StringUtil2.TU((string)sheetIds.a(i)))
            localSheet = "localSheetId=\"" + sheetIds.a(i).ToString() + "\" ";
          builder.Bn("<definedName " + localSheet + "name=\"" + CellUtil.xI((string)names.a(i)) + "\">"
            + CellUtil.xI((string)formulas.a(i)) + "</definedName>");
        }
        builder.Bn("</definedNames>");
      }
    }

    /// <summary>
    /// Assembles workbook.xml in the order fileVersion, workbookPr, bookViews, sheets,
    /// definedNames, calcPr, pivotCaches. Hidden defined names are left out here, unlike ToXml.
    /// </summary>
    private string BuildWorkbookXml()
    {
      XmlBuilder definedNames = new XmlBuilder();
      this.WriteDefinedNames(definedNames, false);
      string calcPr = "<calcPr calcId=\"" + this.calcId + "\"";
      // The engine flags set by the reader on load are written back: IsEvaluating as refMode R1C1
      // and IsSuspended as date1904.
      if (this.formulaEngine.IsEvaluating)
        calcPr += " refMode=\"R1C1\"";
      calcPr += "/>";

      string workbookPr = "<workbookPr ";
      if (this.formulaEngine.IsSuspended)
        workbookPr += "date1904=\"1\" ";

      if (this.themeVersion != 0)
        workbookPr += "defaultThemeVersion=\"" + this.themeVersion + "\"";

      workbookPr += "/>";
      
      // When the active tab is hidden, activeTab moves to the first visible sheet; with no visible
      // sheet it stays unchanged. This changes the field, not just the output.
      if (!this.GetSheet(this.activeTab).IsVisible())
      {
        for (int i = 0; i < this.sheets.O(); i++)
        {
          if (this.GetSheet(i).IsVisible())
          {
            this.activeTab = i;
            break;
          }
        }
      }

      string xml = "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x15\" xmlns:x15=\"http://schemas.microsoft.com/office/spreadsheetml/2010/11/main\">\r\n" +
"  <fileVersion appName=\"xl\" lastEdited=\"5\" lowestEdited=\"5\" rupBuild=\"9303\" />\r\n" + workbookPr +
"  <bookViews>\r\n    <workbookView xWindow=\"480\" yWindow=\"120\" windowWidth=\"27795\" windowHeight=\"12585\" activeTab=\"" + this.activeTab + "\"/>\r\n  </bookViews>\r\n  <sheets>\r\n" + this.BuildSheetsXml() +
"  </sheets>\r\n" + definedNames.ToString() + calcPr + this.BuildPivotCachesXml() + "</workbook>";

      string result = xml;
      return result;
    }

    /// <summary>
    /// sheetId and r:id are both position + 1, not the id each Worksheet carries, so they match the
    /// worksheet relationships written in the same save. Hidden sheets get state="hidden".
    /// </summary>
    private string BuildSheetsXml()
    {      
      string xml = "";
      for (int i = 0; i < sheets.O(); i++)
        xml += CellUtil.x("<sheet name=\"{0}\" sheetId=\"{1}\" {2} r:id=\"rId{1}\"/>", new string[] { CellUtil.xI(
          GetSheet(i).GetName() ), CellUtil.I(i + 1), ( GetSheet(i).IsVisible() ? "": "state=\"hidden\"" ) } );
      string result = xml;
      return result;
    }

    /// <summary>
    /// cacheIds come from each cache's title, read from cacheId at load, and the rIds continue
    /// after the sheet rIds: with 3 sheets the first cache is rId4.
    /// </summary>
    private string BuildPivotCachesXml()
    {
      XmlBuilder builder = new XmlBuilder();
      int count = this.pivotCaches.O();
      if (count > 0)
      {
        builder.Bn("<pivotCaches>");
        int sheetCount = this.sheets.O();
        for (int i = 0; i < count; i++)
          builder.Bn(CellUtil.x("<pivotCache cacheId=\"{0}\" r:id=\"rId{1}\"/>", 
            new string[] { CellUtil.xI(((TextState)this.pivotCaches.a(i)).GetTitle()), CellUtil.I(i + 1 + sheetCount)} ));
        builder.Bn("</pivotCaches>");
      }
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Only the creator field varies; every other value in this part is fixed text.
    /// </summary>
    private string BuildCorePropertiesXml()
    {
      string xml = "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:dcterms=\"http://purl.org/dc/terms/\" xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
"  <dc:creator>" + this.creator + "</dc:creator>\r\n" +
"  <cp:lastModifiedBy></cp:lastModifiedBy>\r\n" +
"  <dcterms:created xsi:type=\"dcterms:W3CDTF\">2006-09-13T11:21:51Z</dcterms:created>\r\n" +
"  <dcterms:modified xsi:type=\"dcterms:W3CDTF\">2006-09-13T11:21:55Z</dcterms:modified>\r\n" +
"</cp:coreProperties>";
      string result = xml;
      return result;
    }

    /// <summary>
    /// The sheet count appears twice, in HeadingPairs and as the size of TitlesOfParts, and must
    /// equal the number of names BuildSheetTitlesXml emits.
    /// </summary>
    private string BuildAppPropertiesXml()
    {      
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
"        <vt:i4>" + this.GetSheetCount() + "</vt:i4>\r\n" +
"      </vt:variant>\r\n" +
"    </vt:vector>\r\n" +
"  </HeadingPairs>\r\n" +
"  <TitlesOfParts>\r\n" +
"    <vt:vector size=\"" + this.GetSheetCount() + "\" baseType=\"lpstr\">\r\n" +
this.BuildSheetTitlesXml() + "    </vt:vector>\r\n" +
"  </TitlesOfParts>\r\n" +
"  <LinksUpToDate>false</LinksUpToDate>\r\n" +
"  <SharedDoc>false</SharedDoc>\r\n" +
"  <HyperlinksChanged>false</HyperlinksChanged>\r\n" +
"  <AppVersion>14.0300</AppVersion>\r\n" +
"</Properties>";
      string result = xml;
      return result;
    }

    private string BuildSheetTitlesXml()
    {
      string xml = "";
      for (int i = 0; i < sheets.O(); i++)
        xml += CellUtil.x("<vt:lpstr>{0}</vt:lpstr>", new string[] { CellUtil.xI(GetSheet(i).GetName()) } );
      string result = xml;
      return result;
    }

    /// <summary>
    /// Fixed root relationships pointing at the app properties, core properties and workbook parts
    /// that SaveToFile writes under those exact names.
    /// </summary>
    private string BuildRootRelationshipsXml()
    {
      string xml = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n" +
"  <Relationship Id=\"rId3\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties\" Target=\"docProps/app.xml\" />\r\n" +
"  <Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties\" Target=\"docProps/core.xml\" />\r\n" +
"  <Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\" />\r\n" +
"</Relationships>";
      string result = xml;
      return result;
    }

    /// <summary>
    /// The writeCachedValues setting is applied to the sheet just before WriteXml, so it reflects
    /// the current setting at save time.
    /// </summary>
    private string BuildSheetXml(int index)
    {
      XmlBuilder builder = new XmlBuilder();
      this.GetSheet(index).SetHasDataValidation(this.writeCachedValues);
      this.GetSheet(index).WriteXml(builder, false);
      string result = builder.ToString();
      return result;
    }

    private string BuildWorkbookRelationshipsXml()
    {
      string xml = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n" 
        + this.BuildRelationshipEntries() + "</Relationships>";
      string result = xml;
      return result;
    }

    /// <summary>
    /// Ids run in a fixed sequence: worksheets first, then pivot caches, then styles, theme and
    /// shared strings. With 3 sheets and 2 caches, sheets get rId1 to rId3, caches rId4 and rId5,
    /// styles rId6, theme rId7 and shared strings rId8.
    /// </summary>
    private string BuildRelationshipEntries()
    {
      XmlBuilder builder = new XmlBuilder();
      int id;
      // id is declared outside the loop because its end value, the sheet count, is where the pivot
      // cache numbering continues.
      for(id = 0; id < this.sheets.O(); id++)
        builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet{0}.xml\"/>",
          new string[] { CellUtil.I(id + 1) } ));

      int i;
      for (i = 0; i < this.pivotCaches.O(); i++)
      {
        TextState pivotCache = (TextState)this.pivotCaches.a(i);
        builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotCacheDefinition\" Target=\"pivotCache/{1}\"/>",
          new string[] { CellUtil.I(id + 1), CellUtil.xI(pivotCache.GetSubject())   }));
        id++;
      }

      builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\" />",
        new string[] { CellUtil.I(id + 1) } ));
      id++;
      builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme\" Target=\"theme/theme1.xml\" />",
        new string[] { CellUtil.I(id + 1) }));
      id++;
      builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings\" Target=\"sharedStrings.xml\" />",
        new string[] { CellUtil.I(id + 1) }));

      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Builds the fallback theme written when no theme part was loaded. The four byte arrays are
    /// turned into strings by StringUtil2.mw and each is inserted as the typeface of the Jpan,
    /// Hang, Hans and Hant script entries in both the major and minor font lists.
    /// </summary>
    private string BuildDefaultThemeXml()
    {
      string japaneseFont = StringUtil2.mw(new byte[]{239,188,173,239,188,179,32,239,188,176,227,130,180,227,130,183,227,131,131,227,130,175});
      string koreanFont = StringUtil2.mw(new byte[]{235,167,145,236,157,128,32,234,179,160,235,148,149});
      string simplifiedChineseFont = StringUtil2.mw(new byte[]{229,174,139,228,189,147});
      string traditionalChineseFont = StringUtil2.mw(new byte[]{230,150,176,231,180,176,230,152,142,233,171,148});
      string xml = string.Concat(new string[]
      {
        "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office Theme\">\r\n  <a:themeElements>\r\n    <a:clrScheme name=\"Office\">\r\n      <a:dk1>\r\n        <a:sysClr val=\"windowText\" lastClr=\"000000\" />\r\n      </a:dk1>\r\n      <a:lt1>\r\n        <a:sysClr val=\"window\" lastClr=\"FFFFFF\" />\r\n      </a:lt1>\r\n      <a:dk2>\r\n        <a:srgbClr val=\"1F497D\" />\r\n      </a:dk2>\r\n      <a:lt2>\r\n        <a:srgbClr val=\"EEECE1\" />\r\n      </a:lt2>\r\n      <a:accent1>\r\n        <a:srgbClr val=\"4F81BD\" />\r\n      </a:accent1>\r\n      <a:accent2>\r\n        <a:srgbClr val=\"C0504D\" />\r\n      </a:accent2>\r\n      <a:accent3>\r\n        <a:srgbClr val=\"9BBB59\" />\r\n      </a:accent3>\r\n      <a:accent4>\r\n        <a:srgbClr val=\"8064A2\" />\r\n      </a:accent4>\r\n      <a:accent5>\r\n        <a:srgbClr val=\"4BACC6\" />\r\n      </a:accent5>\r\n      <a:accent6>\r\n        <a:srgbClr val=\"F79646\" />\r\n      </a:accent6>\r\n      <a:hlink>\r\n        <a:srgbClr val=\"0000FF\" />\r\n      </a:hlink>\r\n      <a:folHlink>\r\n        <a:srgbClr val=\"800080\" />\r\n      </a:folHlink>\r\n    </a:clrScheme>\r\n    <a:fontScheme name=\"Office\">\r\n      <a:majorFont>\r\n        <a:latin typeface=\"Cambria\" />\r\n        <a:ea typeface=\"\" />\r\n        <a:cs typeface=\"\" />\r\n        <a:font script=\"Jpan\" typeface=\"",
        japaneseFont,
        "\" />\r\n        <a:font script=\"Hang\" typeface=\"",
        koreanFont,
        "\" />\r\n        <a:font script=\"Hans\" typeface=\"",
        simplifiedChineseFont,
        "\" />\r\n        <a:font script=\"Hant\" typeface=\"",
        traditionalChineseFont,
        "\" />\r\n        <a:font script=\"Arab\" typeface=\"Times New Roman\" />\r\n        <a:font script=\"Hebr\" typeface=\"Times New Roman\" />\r\n        <a:font script=\"Thai\" typeface=\"Tahoma\" />\r\n        <a:font script=\"Ethi\" typeface=\"Nyala\" />\r\n        <a:font script=\"Beng\" typeface=\"Vrinda\" />\r\n        <a:font script=\"Gujr\" typeface=\"Shruti\" />\r\n        <a:font script=\"Khmr\" typeface=\"MoolBoran\" />\r\n        <a:font script=\"Knda\" typeface=\"Tunga\" />\r\n        <a:font script=\"Guru\" typeface=\"Raavi\" />\r\n        <a:font script=\"Cans\" typeface=\"Euphemia\" />\r\n        <a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\" />\r\n        <a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\" />\r\n        <a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\" />\r\n        <a:font script=\"Thaa\" typeface=\"MV Boli\" />\r\n        <a:font script=\"Deva\" typeface=\"Mangal\" />\r\n        <a:font script=\"Telu\" typeface=\"Gautami\" />\r\n        <a:font script=\"Taml\" typeface=\"Latha\" />\r\n        <a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\" />\r\n        <a:font script=\"Orya\" typeface=\"Kalinga\" />\r\n        <a:font script=\"Mlym\" typeface=\"Kartika\" />\r\n        <a:font script=\"Laoo\" typeface=\"DokChampa\" />\r\n        <a:font script=\"Sinh\" typeface=\"Iskoola Pota\" />\r\n        <a:font script=\"Mong\" typeface=\"Mongolian Baiti\" />\r\n        <a:font script=\"Viet\" typeface=\"Times New Roman\" />\r\n        <a:font script=\"Uigh\" typeface=\"Microsoft Uighur\" />\r\n        <a:font script=\"Geor\" typeface=\"Sylfaen\" />\r\n      </a:majorFont>\r\n      <a:minorFont>\r\n        <a:latin typeface=\"Calibri\" />\r\n        <a:ea typeface=\"\" />\r\n        <a:cs typeface=\"\" />\r\n        <a:font script=\"Jpan\" typeface=\"",
        japaneseFont,
        "\" />\r\n        <a:font script=\"Hang\" typeface=\"",
        koreanFont,
        "\" />\r\n        <a:font script=\"Hans\" typeface=\"",
        simplifiedChineseFont,
        "\" />\r\n        <a:font script=\"Hant\" typeface=\"",
        traditionalChineseFont,
        "\" />\r\n        <a:font script=\"Arab\" typeface=\"Arial\" />\r\n        <a:font script=\"Hebr\" typeface=\"Arial\" />\r\n        <a:font script=\"Thai\" typeface=\"Tahoma\" />\r\n        <a:font script=\"Ethi\" typeface=\"Nyala\" />\r\n        <a:font script=\"Beng\" typeface=\"Vrinda\" />\r\n        <a:font script=\"Gujr\" typeface=\"Shruti\" />\r\n        <a:font script=\"Khmr\" typeface=\"DaunPenh\" />\r\n        <a:font script=\"Knda\" typeface=\"Tunga\" />\r\n        <a:font script=\"Guru\" typeface=\"Raavi\" />\r\n        <a:font script=\"Cans\" typeface=\"Euphemia\" />\r\n        <a:font script=\"Cher\" typeface=\"Plantagenet Cherokee\" />\r\n        <a:font script=\"Yiii\" typeface=\"Microsoft Yi Baiti\" />\r\n        <a:font script=\"Tibt\" typeface=\"Microsoft Himalaya\" />\r\n        <a:font script=\"Thaa\" typeface=\"MV Boli\" />\r\n        <a:font script=\"Deva\" typeface=\"Mangal\" />\r\n        <a:font script=\"Telu\" typeface=\"Gautami\" />\r\n        <a:font script=\"Taml\" typeface=\"Latha\" />\r\n        <a:font script=\"Syrc\" typeface=\"Estrangelo Edessa\" />\r\n        <a:font script=\"Orya\" typeface=\"Kalinga\" />\r\n        <a:font script=\"Mlym\" typeface=\"Kartika\" />\r\n        <a:font script=\"Laoo\" typeface=\"DokChampa\" />\r\n        <a:font script=\"Sinh\" typeface=\"Iskoola Pota\" />\r\n        <a:font script=\"Mong\" typeface=\"Mongolian Baiti\" />\r\n        <a:font script=\"Viet\" typeface=\"Arial\" />\r\n        <a:font script=\"Uigh\" typeface=\"Microsoft Uighur\" />\r\n        <a:font script=\"Geor\" typeface=\"Sylfaen\" />\r\n      </a:minorFont>\r\n    </a:fontScheme>\r\n    <a:fmtScheme name=\"Office\">\r\n      <a:fillStyleLst>\r\n        <a:solidFill>\r\n          <a:schemeClr val=\"phClr\" />\r\n        </a:solidFill>\r\n        <a:gradFill rotWithShape=\"1\">\r\n          <a:gsLst>\r\n            <a:gs pos=\"0\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"50000\" />\r\n                <a:satMod val=\"300000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"35000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"37000\" />\r\n                <a:satMod val=\"300000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"100000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"15000\" />\r\n                <a:satMod val=\"350000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n          </a:gsLst>\r\n          <a:lin ang=\"16200000\" scaled=\"1\" />\r\n        </a:gradFill>\r\n        <a:gradFill rotWithShape=\"1\">\r\n          <a:gsLst>\r\n            <a:gs pos=\"0\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:shade val=\"51000\" />\r\n                <a:satMod val=\"130000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"80000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:shade val=\"93000\" />\r\n                <a:satMod val=\"130000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"100000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:shade val=\"94000\" />\r\n                <a:satMod val=\"135000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n          </a:gsLst>\r\n          <a:lin ang=\"16200000\" scaled=\"0\" />\r\n        </a:gradFill>\r\n      </a:fillStyleLst>\r\n      <a:lnStyleLst>\r\n        <a:ln w=\"9525\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n          <a:solidFill>\r\n            <a:schemeClr val=\"phClr\">\r\n              <a:shade val=\"95000\" />\r\n              <a:satMod val=\"105000\" />\r\n            </a:schemeClr>\r\n          </a:solidFill>\r\n          <a:prstDash val=\"solid\" />\r\n        </a:ln>\r\n        <a:ln w=\"25400\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n          <a:solidFill>\r\n            <a:schemeClr val=\"phClr\" />\r\n          </a:solidFill>\r\n          <a:prstDash val=\"solid\" />\r\n        </a:ln>\r\n        <a:ln w=\"38100\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">\r\n          <a:solidFill>\r\n            <a:schemeClr val=\"phClr\" />\r\n          </a:solidFill>\r\n          <a:prstDash val=\"solid\" />\r\n        </a:ln>\r\n      </a:lnStyleLst>\r\n      <a:effectStyleLst>\r\n        <a:effectStyle>\r\n          <a:effectLst>\r\n            <a:outerShdw blurRad=\"40000\" dist=\"20000\" dir=\"5400000\" rotWithShape=\"0\">\r\n              <a:srgbClr val=\"000000\">\r\n                <a:alpha val=\"38000\" />\r\n              </a:srgbClr>\r\n            </a:outerShdw>\r\n          </a:effectLst>\r\n        </a:effectStyle>\r\n        <a:effectStyle>\r\n          <a:effectLst>\r\n            <a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">\r\n              <a:srgbClr val=\"000000\">\r\n                <a:alpha val=\"35000\" />\r\n              </a:srgbClr>\r\n            </a:outerShdw>\r\n          </a:effectLst>\r\n        </a:effectStyle>\r\n        <a:effectStyle>\r\n          <a:effectLst>\r\n            <a:outerShdw blurRad=\"40000\" dist=\"23000\" dir=\"5400000\" rotWithShape=\"0\">\r\n              <a:srgbClr val=\"000000\">\r\n                <a:alpha val=\"35000\" />\r\n              </a:srgbClr>\r\n            </a:outerShdw>\r\n          </a:effectLst>\r\n          <a:scene3d>\r\n            <a:camera prst=\"orthographicFront\">\r\n              <a:rot lat=\"0\" lon=\"0\" rev=\"0\" />\r\n            </a:camera>\r\n            <a:lightRig rig=\"threePt\" dir=\"t\">\r\n              <a:rot lat=\"0\" lon=\"0\" rev=\"1200000\" />\r\n            </a:lightRig>\r\n          </a:scene3d>\r\n          <a:sp3d>\r\n            <a:bevelT w=\"63500\" h=\"25400\" />\r\n          </a:sp3d>\r\n        </a:effectStyle>\r\n      </a:effectStyleLst>\r\n      <a:bgFillStyleLst>\r\n        <a:solidFill>\r\n          <a:schemeClr val=\"phClr\" />\r\n        </a:solidFill>\r\n        <a:gradFill rotWithShape=\"1\">\r\n          <a:gsLst>\r\n            <a:gs pos=\"0\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"40000\" />\r\n                <a:satMod val=\"350000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"40000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"45000\" />\r\n                <a:shade val=\"99000\" />\r\n                <a:satMod val=\"350000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"100000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:shade val=\"20000\" />\r\n                <a:satMod val=\"255000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n          </a:gsLst>\r\n          <a:path path=\"circle\">\r\n            <a:fillToRect l=\"50000\" t=\"-80000\" r=\"50000\" b=\"180000\" />\r\n          </a:path>\r\n        </a:gradFill>\r\n        <a:gradFill rotWithShape=\"1\">\r\n          <a:gsLst>\r\n            <a:gs pos=\"0\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:tint val=\"80000\" />\r\n                <a:satMod val=\"300000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n            <a:gs pos=\"100000\">\r\n              <a:schemeClr val=\"phClr\">\r\n                <a:shade val=\"30000\" />\r\n                <a:satMod val=\"200000\" />\r\n              </a:schemeClr>\r\n            </a:gs>\r\n          </a:gsLst>\r\n          <a:path path=\"circle\">\r\n            <a:fillToRect l=\"50000\" t=\"50000\" r=\"50000\" b=\"50000\" />\r\n          </a:path>\r\n        </a:gradFill>\r\n      </a:bgFillStyleLst>\r\n    </a:fmtScheme>\r\n  </a:themeElements>\r\n  <a:objectDefaults />\r\n  <a:extraClrSchemeLst />\r\n</a:theme>"
      });
      string result = xml;
      return result;
    }

    /// <summary>
    /// Writes each loaded sheet back to the package path its relationship resolves to, using the
    /// same slash and xl/ rule as LoadSheetRelations, then replaces shared strings and styles. Any
    /// exception becomes a ProcessingException.
    /// </summary>
    private void UpdateLoadedParts()
    {
      try
      {
        for (int i = 0; i < this.sheets.O(); i++)
        {
          Worksheet sheet = (Worksheet)this.sheets.a(i);
          if (sheet.IsLoaded())
          {
            XmlBuilder builder = new XmlBuilder();
            sheet.WriteXml(builder, true);
            string path = this.relationships.GetTargetById(sheet.GetTitle());
            if (path.StartsWith("/"))
              path = PathUtil.K(path, 1);
            else
              path = "xl/" + path;
            this.package.WriteFileEntry(path, StringUtil2.mU(builder.ToString()));
          }
        }
        this.package.WriteFileEntry("xl/sharedStrings.xml", StringUtil2.mU(this.sharedStrings.GetCurrentText()));
        this.package.WriteFileEntry("xl/styles.xml", StringUtil2.mU(this.styles.BuildXml()));
      }
      catch (Exception ex)
      {
        throw new ProcessingException(ex);
      }

      // Reached only after every write succeeded, since a failure above throws first.
      this.package.SetFileName("xl/calcChain.xml");
    }

    /// <summary>
    /// Takes the lowest unused SheetN from 1 to count + 1: with Sheet1 and Sheet3 present, count is
    /// 2, Sheet1 is taken and Sheet2 is returned. Names are compared exactly by FindSheetByName.
    /// </summary>
    private string GetNewSheetName()
    {
      int limit = this.GetSheetCount() + 1;
      for (int i = 1; i <= limit; i++)
        if (this.FindSheetByName("Sheet" + i) == null)
          return "Sheet" + i;
      return "Sheet";
    }

    /// <summary>
    /// One above the highest id in use, so ids 1 and 4 give 5 and an empty list gives 1; gaps left
    /// by removed sheets are not reused.
    /// </summary>
    private int GetNextSheetId()
    {
      int maxId = 0;
      for (int i = 0; i < this.GetSheetCount(); i++)
        if (this.GetSheet(i).GetSheetIndex() > maxId)
          maxId = this.GetSheet(i).GetSheetIndex();
      int result = maxId + 1;
      return result;
    }

    /// <summary>
    /// Uses exact string Equals, unlike FindSheetIndex, which matches through PathUtil.w.
    /// </summary>
    private Worksheet FindSheetByName(string name)
    {
      int count = this.GetSheetCount();
      for (int i = 0; i < count; i++)
      {
        Worksheet sheet = (Worksheet)this.sheets.a(i);
        if (sheet.GetName().Equals(name))
          return sheet;
      }
      return null;
    }

    /// <summary>
    /// These queries pass the merged selection to the current sheet and return its answer
    /// unchanged.
    /// </summary>
    public bool IsSelectionLocked()
    {
      bool result = this.GetCurrentSheet().HasCellFormat(this.selection);
      return result;
    }

    public bool IsSelectionWrapped()
    {
      bool result = this.GetCurrentSheet().HasRowLayout(this.selection);
      return result;
    }

    public bool IsSelectionBordered()
    {
      bool result = this.GetCurrentSheet().HasColumnLayout(this.selection);
      return result;
    }

    public bool IsSelectionUnderlined()
    {
      bool result = this.GetCurrentSheet().HasDrawingAt(this.selection);
      return result;
    }

    public string GetSelectionNumberFormat()
    {
      string result = this.GetCurrentSheet().GetRangeText(this.selection);
      return result;
    }

    public string GetSelectionFontName()
    {
      string result = this.GetCurrentSheet().GetRangeRawText(this.selection);
      return result;
    }

    public int GetSelectionFontSize()
    {
      int result = this.GetCurrentSheet().GetRangeStyleIndex(this.selection);
      return result;
    }

    /// <summary>
    /// Asks about the given column only; the selection plays no part.
    /// </summary>
    public int GetSelectionAlignment(int column)
    {
      int result = this.GetCurrentSheet().GetColumnDataType(column);
      return result;
    }

    public void SetSelectionFillColor(int value)
    {
      this.GetCurrentSheet().ApplyStyle(this.selection, value);
    }

    public void SetSelectionFont(string value)
    {
      this.GetCurrentSheet().SetRangeValue(this.selection, value);
    }

    /// <summary>
    /// Sets the current sheet's column count and then clears its merged ranges, in that order;
    /// SetSelectionRotation does the same with the row count.
    /// </summary>
    public void SetSelectionIndent(int value)
    {
      Worksheet sheet = this.GetCurrentSheet();
      sheet.SetColumnCount(value);
      sheet.ClearMergedRanges();
    }

    public void SetSelectionRotation(int value)
    {
      Worksheet sheet = this.GetCurrentSheet();
      sheet.SetRowCount(value);
      sheet.ClearMergedRanges();
    }

    public void ToggleSelectionBold()
    {
      this.GetCurrentSheet().AutoFitRows(this.selection);
    }

    public void ToggleSelectionItalic()
    {
      this.GetCurrentSheet().AutoFitColumns(this.selection);
    }

    /// <summary>
    /// Returns the current sheet's merged range count, and GetSelectionCellText takes an index from
    /// 0 up to that count minus 1.
    /// </summary>
    public int GetSelectionColumnWidth()
    {
      int result = this.GetCurrentSheet().GetMergedRangeCount();
      return result;
    }

    public string GetSelectionCellText(int index)
    {
      string result = this.GetCurrentSheet().GetMergedRange(index).ToReference();
      return result;
    }

    public int GetSelectionCellType(int row)
    {
      int result = this.GetCurrentSheet().GetLastColumnInRow(row);
      return result;
    }

    public int GetSelectionCellStyle(int column)
    {
      int result = this.GetCurrentSheet().GetLastRowInColumn(column);
      return result;
    }

    /// <summary>
    /// With trackHistory the columns are only marked with outline level 3, which
    /// RemoveOutlinedRanges later turns into exactly the InsertRows and RemoveRows calls below.
    /// Otherwise the engine is updated before the sheet and the selection is recomputed.
    /// </summary>
    public void InsertCells(int start, int count)
    {
      if (this.trackHistory)
        this.GetCurrentSheet().SetColumnOutlineLevel(start, count, 3);
      else
      {
        this.formulaEngine.InsertRows(this.GetCurrentSheet().GetSheetIndex(), start, count);
        this.GetCurrentSheet().RemoveRows(start, count);
        this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
      }
    }

    /// <summary>
    /// The deferred branch marks rows with level 3; RemoveOutlinedRanges later replays them as the
    /// DeleteColumns and RemoveColumns calls made here immediately.
    /// </summary>
    public void DeleteCells(int start, int count)
    {
      if (this.trackHistory)
        this.GetCurrentSheet().SetRowOutlineLevel(start, count, 3);
      else
      {
        this.formulaEngine.DeleteColumns(this.GetCurrentSheet().GetSheetIndex(), start, count);
        this.GetCurrentSheet().RemoveColumns(start, count);
        this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
      }
    }

    /// <summary>
    /// No trackHistory branch: the engine and sheet change at once, and the selection is recomputed
    /// afterwards.
    /// </summary>
    public void ShiftCellsRight(int start, int count)
    {
      this.formulaEngine.InsertColumns(this.GetCurrentSheet().GetSheetIndex(), start, count);
      this.GetCurrentSheet().InsertRowsAt(start, count);
      this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
    }

    public void ShiftCellsDown(int start, int count)
    {
      this.formulaEngine.DeleteRows(this.GetCurrentSheet().GetSheetIndex(), start, count);
      this.GetCurrentSheet().InsertColumnsAt(start, count);
      this.GetCurrentSheet().MergeRange(this.selectionRequest, this.selection);
    }

    public string GetSelectionFormula()
    {
      string result = this.GetCurrentSheet().GetFormatCode(this.selection);
      return result;
    }

    public string GetSelectionFormulaText()
    {
      // Only the top-left cell of the selection is asked for.
      string result = this.formulaEngine.GetCellDisplay(this.GetCurrentSheet().GetSheetIndex(), this.selection.firstRow, this.selection.firstColumn);
      return result;
    }

    /// <summary>
    /// A defined name's formula wins. Otherwise table names on every sheet are searched; the break
    /// leaves only the inner loop, so a match on a later sheet replaces an earlier one. With no
    /// match the engine's null or empty result is returned.
    /// </summary>
    public string FindCellByText(string name)
    {
      string reference = this.formulaEngine.GetNameFormula(name);
      if (reference == null || reference.Equals(""))
      {
        for (int i = 0; i < this.GetSheetCount(); i++)
        {
          Worksheet sheet = this.GetSheet(i);
          for (int j = 0; j < sheet.GetTableCount(); j++)
          {
            string tableName = sheet.GetTableName(j);
            if (PathUtil.w(tableName, name))
            {
              reference = sheet.GetTableReference(j);
              break;
            }
          }
        }
      }
      string result = reference;
      return result;
    }

    /// <summary>
    /// Bounds are inclusive, so a selection of rows 1 to 2 and columns 0 to 2 makes six engine and
    /// style calls. Each cell's text goes to the engine before the sheet applies its default style.
    /// </summary>
    public void FillSelection(string text)
    {
      int sheetIndex = this.GetCurrentSheet().GetSheetIndex();
      for (int row = this.selection.firstRow; row <= this.selection.lastRow; ++row)
      {
        for (int column = this.selection.firstColumn; column <= this.selection.lastColumn; ++column)
        {
          this.formulaEngine.SetCellText(sheetIndex, row, column, text);
          this.GetCurrentSheet().ApplyDefaultStyle(row, column);
        }
      }
    }

    /// <summary>
    /// Only removes the given name from the engine; nothing is defined.
    /// </summary>
    public void SetSelectionName(string name)
    {
      this.formulaEngine.RemoveName(name);
    }

    /// <summary>
    /// Expects name=formula; when PathUtil.j does not give exactly two parts nothing is defined.
    /// The name is always global, as a null local sheet is passed.
    /// </summary>
    public void AddDefinedNameFromRef(string definition)
    {
      if (definition == null || definition.Equals(""))
        return;
      string[] parts = PathUtil.j(definition, "=");
      if (parts.Length == 2)
        this.formulaEngine.DefineName(parts[0], parts[1], true, null);
    }

    /// <summary>
    /// Returns entries such as A=1;Sheet2!B=$A$1, separated by ";" with none after the last. Hidden
    /// names are excluded.
    /// </summary>
    public string GetDefinedNamesText()
    {
      XmlBuilder builder = new XmlBuilder();
      ObjectList names = new ObjectList();
      ObjectList formulas = new ObjectList();
      ObjectList sheetIds = new ObjectList();
      this.formulaEngine.CollectNames(names, formulas, sheetIds, false, true);
      for (int i = 0; i < names.O(); ++i)
      {
        if (!StringUtil2.TU((string)sheetIds.a(i)))
        {
          // The converted sheet id is passed to GetSheetName, which looks sheets up by position;
          // an empty result drops the prefix and the "!".
          string sheetName = this.GetSheetName(CellUtil.U((string)sheetIds.a(i), 0));
          if (!StringUtil2.TU(sheetName))
          {
            builder.Bn(sheetName);
            builder.Bn("!");
          }
        }

        builder.Bn((string)names.a(i));
        builder.Bn("=");
        builder.Bn((string)formulas.a(i));
        if (i != names.O() - 1)
          builder.Bn(";");
      }
      string result = builder.ToString();
      return result;
    }

    public void SetAutoCalcFormulas(bool value)
    {
      this.formulaEngine.RecalcDirty(value);
    }

    public void SetCalcOptions(ConfigRecord options)
    {
      this.formulaEngine.SetConfig(options);
    }

    public void SetOverwriteExisting(bool value)
    {
      this.overwrite = value;
    }

    /// <summary>
    /// Rejects with error 515 a null or empty name, more than 31 characters, any of / \ : ? * [ ],
    /// or an exact match with another sheet's name; renaming a sheet to its own name passes.
    /// </summary>
    public void RenameCurrentSheet(string name)
    {
      if (name == null || name.Equals(""))
        throw(new ProcessingException(515, "Sheet name cannot be null or empty."));
      if (name.Length > 31)
        throw(new ProcessingException(515, "Sheet name cannot exceed 31 characters."));
      if (name.Contains("/") || name.Contains("\\") || name.Contains(":") || name.Contains("?") || name.Contains("*") || name.Contains("[") || name.Contains("]"))
        throw(new ProcessingException(515, "The sheet name must not contain any of the following characters: /\\:?*[]"));
      for (int i = 0; i < this.sheets.O(); i++)
      {
        if (i == this.currentSheetIndex)
          continue;
        if (((Worksheet)this.sheets.a(i)).GetName().Equals(name))
          throw(new ProcessingException(515, "A sheet with this name already exists."));
      }
      this.GetCurrentSheet().SetName(name);
    }

    public string GetSelectionComment()
    {
      string result = this.GetCurrentSheet().GetComment(this.selection);
      return result;
    }

    public void ClearSelectionComment()
    {
      this.GetCurrentSheet().RemoveComment(this.selection);
    }

    public bool HasSelectionComment()
    {
      bool result = this.GetCurrentSheet().HasComment(this.selection);
      return result;
    }

    public string GetSelectionHyperlink()
    {
      string result = this.GetCurrentSheet().GetSheetPropertiesXml();
      return result;
    }
    
    /// <summary>
    /// Applies the level-3 marks left by DeleteCells and InsertCells while trackHistory is on, one
    /// at a time, updating the engine before the sheet each time. Both lists are walked from the
    /// end so that, with indices in ascending order, removing one leaves the earlier ones where
    /// they were.
    /// </summary>
    private void RemoveOutlinedRanges()
    {
      if (this.trackHistory)
      {
        for (int i = 0; i < this.sheets.O(); i++)
        {
          Worksheet sheet = (Worksheet)this.sheets.a(i);
          ObjectList rows = sheet.GetRowsByOutlineLevel(3);

          for (int j = rows.O() - 1; j >= 0; j--)
          {
            int row = (int)rows.a(j);
            this.formulaEngine.DeleteColumns(sheet.GetSheetIndex(), row, 1);
            sheet.RemoveColumns(row, 1);
          }
          ObjectList columns = sheet.GetColumnsByOutlineLevel(3);

          for (int j = columns.O() - 1; j >= 0; j--)
          {
            int column = (int)columns.a(j);
            this.formulaEngine.InsertRows(sheet.GetSheetIndex(), column, 1);
            sheet.RemoveRows(column, 1);
          }
          // Each sheet's pass ends by recomputing the selection against the current sheet, since
          // removals may have shifted it.
          sheet.MergeRange(this.selectionRequest, this.selection);
        }
      }
    }

    /// <summary>
    /// Parses workbook.xml and core.xml for its owner: it adds sheets and pivot caches to the
    /// owner's lists, sets calculation and theme fields, and records each listed top-level workbook
    /// element so ToXml can write the part back. Elements it does not list are not recorded and are
    /// lost on a rewrite.
    /// </summary>
    internal sealed class WorkbookReader : XmlElementHandler
    {
      private Workbook workbook;

      private ObjectList elementNames = null;
      private ObjectList elementXml = null;

      internal static byte[] cachedBytes;

      public WorkbookReader(Workbook owner)
      {
        this.workbook = owner;
        this.elementNames = new ObjectList();
        this.elementXml = new ObjectList();
      }

      /// <summary>
      /// Drops the recorded elements only; the sheets and caches already added to the workbook are
      /// cleared by Workbook.Reset.
      /// </summary>
      public void Reset()
      {
        this.elementNames.Clear();
        this.elementXml.Clear();
      }

      /// <summary>
      /// Uses element names only, without checking the namespace.
      /// </summary>
      protected internal override void HandleStartElement(string uri, string name, string qualifiedName, bool isEmpty)
      {
        if (name.Equals("sheet"))
        {
          // sheetId goes through int.Parse, so a missing or non-numeric value throws a
          // FormatException and stops the load. The relationship id stored with SetTitle is what
          // LoadSheetRelations resolves later.
          Worksheet sheet = new Worksheet(this.workbook, CellUtil.xk(this.j("name")), int.Parse(this.j("sheetId")));
          sheet.SetTitle(this.j("id"));
          if (this.j("state").Equals("hidden"))
            sheet.SetVisible(false);
          this.workbook.sheets.Add(sheet);
        }
        else if (name.Equals("workbookView"))
        {
          try
          {
            // StringUtil2.pu is given 0 as its fallback; any exception is wrapped in a
            // ProcessingException.
            this.workbook.SetActiveTab(StringUtil2.pu(this.j("activeTab"), 0));
          }
          catch (Exception ex)
          {
            throw new ProcessingException(ex);
          }
        }
        else if (name.Equals("workbookPr"))
        {
          bool isDate1904 = false;
          var date1904 = this.j("date1904");
          // The value "1" or "true" turns on the 1904 date system. BuildWorkbookXml writes
          // date1904="1" back from the same flag.
          if (PathUtil.w(date1904, "1") || PathUtil.w(date1904, "true"))
          {
            isDate1904 = true;
          }
          this.workbook.formulaEngine.IsSuspended = isDate1904;

          // A missing or empty defaultThemeVersion keeps the current value, which Reset does not
          // clear; a non-numeric one throws.
          string themeVersionText = this.j("defaultThemeVersion");
          if(themeVersionText != null && !themeVersionText.Equals(""))
            this.workbook.themeVersion = int.Parse(themeVersionText);
        }
        else if (name.Equals("calcPr"))
        {
          // refMode must be exactly R1C1 to set IsEvaluating; BuildWorkbookXml writes it back only
          // in that case.
          this.workbook.calcId = this.j("calcId");
          this.workbook.formulaEngine.IsEvaluating = this.j("refMode").Equals("R1C1");

          string calcCompleted = this.j("calcCompleted");
          if (calcCompleted == null || calcCompleted.Length == 0)
          {
            // IsClean is set only when calcCompleted is absent or empty and is never set back to
            // false here.
            this.workbook.formulaEngine.IsClean = true;
          }

        }
        else if (name.Equals("pivotCache"))
        {
          // cacheId becomes the title written back as cacheId, and the relationship id becomes the
          // author LoadFromFile resolves to find the cache's parts.
          TextState pivotCache = new TextState();
          pivotCache.SetTitle(this.j("cacheId"));
          pivotCache.SetAuthor(this.j("id"));
          this.workbook.pivotCaches.Add(pivotCache);
        }
        // Workbook-level elements in this list are handed to the base handler on start and
        // recorded with their XML on end, so ToXml can write them back in their original order.
        if (name.Equals("fileVersion") || name.Equals("fileSharing") || name.Equals("workbookPr") || name.Equals("workbookProtection") || name.Equals("bookViews")
          || name.Equals("sheets") || name.Equals("functionGroups") || name.Equals("externalReferences") || name.Equals("definedNames") || name.Equals("calcPr")
          || name.Equals("oleSize") || name.Equals("customWorkbookViews") || name.Equals("pivotCaches") || name.Equals("smartTagPr") || name.Equals("smartTagTypes")
          || name.Equals("webPublishing") || name.Equals("fileRecoveryPr") || name.Equals("webPublishObjects"))   
          base.b();
      }

      /// <summary>
      /// On definedName, visible names not starting with _xlnm. go to the engine with their local
      /// sheet id; on creator, the element's text replaces the owner's creator. The element list
      /// below must stay identical to the one in HandleStartElement.
      /// </summary>
      protected internal override void HandleEndElement(string uri, string name, string qualifiedName, bool isEmpty)
      {
        if (name.Equals("definedName"))
        {
          if (!"1".Equals(this.x("hidden")) && !this.x("name").StartsWith("_xlnm."))
            this.workbook.formulaEngine.DefineName(CellUtil.xk(this.x("name")), CellUtil.xk(this.h()), true, this.x("localSheetId"));
        }
        else if (name.Equals("creator"))
          this.workbook.creator = this.h();
        if (name.Equals("fileVersion") || name.Equals("fileSharing") || name.Equals("workbookPr") || name.Equals("workbookProtection") || name.Equals("bookViews")
          || name.Equals("sheets") || name.Equals("functionGroups") || name.Equals("externalReferences") || name.Equals("definedNames") || name.Equals("calcPr")
          || name.Equals("oleSize") || name.Equals("customWorkbookViews") || name.Equals("pivotCaches") || name.Equals("smartTagPr") || name.Equals("smartTagTypes")
          || name.Equals("webPublishing") || name.Equals("fileRecoveryPr") || name.Equals("webPublishObjects"))
        {
          // elementNames and elementXml grow together, so position i of each describes the same
          // element in document order.
          this.elementNames.Add(name);
          this.elementXml.Add(this.g());
        }
      }

      /// <summary>
      /// Writes an XML declaration and the workbook root, then each recorded element in its
      /// original order. Only definedNames is regenerated from the engine, including hidden names;
      /// the rest is replayed as read.
      /// </summary>
      public string ToXml()
      {
        XmlBuilder builder = new XmlBuilder();
        builder.Bn("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
        builder.Bn("<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x15\" xmlns:x15=\"http://schemas.microsoft.com/office/spreadsheetml/2010/11/main\">");
        for (int i = 0; i < this.elementNames.O(); i++)
        {
          if (this.elementNames.a(i).Equals("definedNames"))
            this.workbook.WriteDefinedNames(builder, true);
          else
            builder.Bn((string)this.elementXml.a(i));
        }
        builder.Bn("</workbook>");
        string result = builder.ToString();
        return result;
      }
    }
  }
}
