/*
 * Holds one worksheet of a SpreadsheetML workbook in sparse stores keyed by row and column:
 * values, own styles, own borders and type codes. Row and column defaults live in the nested Dw,
 * and reads fall back from cell to row to column. The nested Dc parses the sheet XML through start
 * and end element callbacks and writes it back, either replaying captured elements in their parsed
 * order or emitting a fixed element sequence. Row and column inserts and deletes shift the value,
 * style, border, type, row/column and comment stores together, then adjust merged ranges and the
 * frozen pane. q loads related parts from an archive and z writes them with a relationships file;
 * z assigns the relationship ids that Dc.U emits, so z must run before the sheet XML is written.
 */
using System;

namespace rxo220u{
internal class WSI{
  private String sheetKey;
  private String sheetName = "";
  /// <summary>
  /// Passed with row and column on every call into formulas, so formula entries are addressed by
  /// sheet as well as by cell.
  /// </summary>
  private int sheetIndex = 0;
  private bool visible = true;
  private WWX workbook = null;
  /// <summary>
  /// Cell contents; numeric and boolean cells are kept as text ("0"/"1" for the boolean code),
  /// while other values are stored as the object passed to Y.
  /// </summary>
  private WWQ values = null;
  /// <summary>
  /// Styles set on the cell itself; row, column and workbook defaults are not copied in here but
  /// resolved on read by ResolveStyle.
  /// </summary>
  private WSQ cellStyles = null;
  private WSQ cellBorders = null;
  /// <summary>
  /// Per-cell type codes. Code 1 goes through StoreNumber, code 2 is stored as "0" or "1" and shown
  /// as FALSE/TRUE, code 0 is written through the shared string table and code 5 as an inline
  /// string. BuildSheetData walks this store, so a cell or row without an entry here is not
  /// written.
  /// </summary>
  private WSQ cellTypes = null;
  /// <summary>
  /// Row and column records (height or width, custom and hidden flags, style, border, outline
  /// level) plus row and column type codes used as fallbacks for cells.
  /// </summary>
  private Dw rowColumnInfo = null;
  private Wce mergedRanges = null;
  private Dc sheetReader = null;
  private cup pivotTables = null;
  /// <summary>
  /// WcI.f marks "no frozen pane"; Tq, TG and the insert/delete shifting all test against it before
  /// using the pane's row or column.
  /// </summary>
  private WcI frozenPane = WcI.f;
  /// <summary>
  /// Replaced from defaultColWidth and defaultRowHeight when a sheetFormatPr element is parsed.
  /// </summary>
  private double defaultColumnWidth = WSd.s;
  private double defaultRowHeight = WSd.L;
  private WSl formulas = null;
  /// <summary>
  /// When true, m and R return "" instead of null for cells without a value.
  /// </summary>
  private bool emptyForNull = true;
  private bool parsed = false;
  private WSM relationships = null;
  private Wcu comments = null;
  private WWV vmlDrawing = null;
  private WSc drawings = null;
  private WWl tables = null;
  /// <summary>
  /// Set by z and read by Dc.U when it writes the legacyDrawing element.
  /// </summary>
  private String legacyDrawingRelId = null;
  /// <summary>
  /// Set by z and read by Dc.U when it writes the drawing element.
  /// </summary>
  private String drawingRelId = null;
  private Bk printerSettings = null;
  /// <summary>
  /// When true, Dc.U re-emits the captured dataValidations XML in the fixed-order layout.
  /// </summary>
  private bool keepDataValidations = false;
  /// <summary>
  /// Builds every store empty for the given workbook, name and position.
  /// </summary>
  public WSI(WWX owner,String name,int index){
    workbook = owner;
    sheetName = name;
    this.sheetIndex = index;
    values = new WWQ();
    this.cellStyles = new WSQ();
    cellBorders = new WSQ();
    cellTypes = new WSQ();
    rowColumnInfo = new Dw();
    // workbook must already be assigned here, because Dc's constructor reaches the workbook
    // through q() to get shared strings and styles.
    sheetReader = new Dc(this);
    mergedRanges = new Wce(this);
    // Taken from the owner rather than created for this sheet, which is why each formula call also
    // passes sheetIndex.
    formulas = owner.p();
    this.relationships = new WSM();
    comments = new Wcu(this);
    vmlDrawing = new WWV(this);
    drawings = new WSc(this);
    tables = new WWl();
    printerSettings = new Bk();
    pivotTables = new cup();
  }
  /// <summary>
  /// Clears all stores and the reader. Each pivot table gets A() before the pivot list itself is
  /// emptied.
  /// </summary>
  public void T(){
    values.f();
    this.cellStyles.f();
    cellBorders.f();
    cellTypes.f();
    rowColumnInfo.d();
    sheetReader.O();
    mergedRanges.Y();
    formulas.d();
    this.relationships.f();
    comments.E();
    vmlDrawing.m();
    drawings.R();
    tables.G();
    // Printer settings are only cleared when they hold data.
    if(printerSettings.K()>0){
      printerSettings.m();
    }
    for(int i = 0;i < pivotTables.O();i++){
    ((WSf) pivotTables.C(i)).A();}
    pivotTables.Clear();
  }
  public WWX q(){
    return workbook;
  }
  /// <summary>
  /// Row bound of the value store; the row insert code caps the frozen pane at one below it, and
  /// column deletion builds its removed range up to it.
  /// </summary>
  public int G(){
    return values.A();
  }
  /// <summary>
  /// Column bound of the value store; BuildSheetData builds one column name per index below it, and
  /// column insertion caps the frozen pane at one below it.
  /// </summary>
  public int d(){
    return values.G();
  }
  public String K(){
    return sheetName;
  }
  public String x(){
    return sheetKey;
  }
  public bool m(){
    return visible;
  }
  public bool w(){
    return emptyForNull;
  }
  public int n(){
    return this.sheetIndex;
  }
  public int A(){
    return mergedRanges.K();
  }
  public WcI G(int index){
    // Rejects indexes outside 0 to count-1 with error 516.
    if(index < 0||index >= mergedRanges.K()){
      throw new WWf(516,"Invalid MergedRange index.");
    }
    return mergedRanges.x(index);
  }
  /// <summary>
  /// Resolves a cell's type code with fallback: the cell's own code, else the row's code, else the
  /// column's code, else 0. Example: no cell code, row 4 typed 1, then E(4, col) gives 1 for every
  /// column.
  /// </summary>
  public int E(int row,int col){
    Object type = cellTypes.@or(row,col);
    if(null == type){
      type = rowColumnInfo.q(row);
    }
    if(null == type){
      type = rowColumnInfo.b(col);
    }
    return (null == type?0:((int) type));
  }
  public int h(WcI cell){
    return E(cell.H,cell.J);
  }
  /// <summary>
  /// Type code implied by a column's default number format: no column format gives 0, a "date"
  /// category gives 6, anything else is mapped by WSd.b from the category.
  /// </summary>
  public int K(int col){
    Wcf format = rowColumnInfo.z(col);
    if(null != format){
      String code = format.nf();
      String category = WSd.PK(code);
      if("date".Equals(category)){
        return 6;
      }
      return WSd.b(category);
    }
    return 0;
  }
  public bool h(){
    return parsed;
  }
  public String b(){
    return legacyDrawingRelId;
  }
  public String C(){
    return drawingRelId;
  }
  public String E(){
    // Concatenates the rebuilt pageSetup XML from the reader with the captured sheetPr XML, or ""
    // for either part that is absent.
    return sheetReader.w() + sheetReader.Y("sheetPr");
  }
  public bool E(WcI cell){
    // Checks only the cell's own style and border; formatting inherited from its row or column
    // does not count.
    return (null != this.cellStyles.@or(cell.H,cell.J) || null != cellBorders.@or(cell.H,cell.J));
  }
  public bool A(WcI cell){
    // True when the row has a recorded height (anything but the -1 unset marker), a row style or a
    // row border.
    return (-1 != rowColumnInfo.j(cell.H) || null != rowColumnInfo.G(cell.H) || null != rowColumnInfo.n(cell.H));
  }
  public bool C(WcI cell){
    // Column counterpart: a recorded width, a column style or a column border.
    return (-1 != rowColumnInfo.i(cell.J) || null != rowColumnInfo.uj(cell.J) || null != rowColumnInfo.uq(cell.J));
  }
  public bool q(WcI cell){
    return drawings.q(cell);
  }
  public bool f(){
    return keepDataValidations;
  }
  /// <summary>
  /// Display text for a cell. For type 1 the format code comes from the cell's own style only
  /// (default "0"), and the text is formatted by WSd.n unless its category is "Unknown". For type 2
  /// the stored "0" shows as FALSE and anything else as TRUE. Other types return the stored text
  /// unchanged.
  /// </summary>
  public String A(int row,int col){
    int type = E(row,col);
    String text = U(row,col);
    if(1 == type){
      String formatCode = "0";
      CellFont style = (CellFont) this.cellStyles.@or(row,col);
      if(null != style){
        formatCode = style.z();
      }
      String category = WSG.C(formatCode);
      if(!category.Equals("Unknown")){
        text = WSd.n(category,formatCode,text,formulas.dvo);
      }
    }
    if(2 == type){
      return ("0".Equals(text)?"FALSE":"TRUE");
    }
    return text;
  }
  /// <summary>
  /// Number format category from the cell's own style; a cell without its own style, or with format
  /// code "0", reports "General".
  /// </summary>
  public String b(WcI cell){
    String category = "General";
    CellFont style = (CellFont) this.cellStyles.@or(cell.H,cell.J);
    if(null != style){
      String formatCode = style.z();
      if("0".Equals(formatCode)){
        return category;
      }
      category = WSG.C(formatCode);
    }
    return category;
  }
  public String U(int row,int col){
    // Returns "" when no value is stored; unlike m and R this ignores emptyForNull.
    Object value = values.@or(row,col);
    return (null == value?"":((String) value));
  }
  public Object i(int row,int col){
    Object value = values.@or(row,col);
    return value;
  }
  public String m(WcI cell){
    String value = (String) values.@or(cell.H,cell.J);
    if(emptyForNull){
      return (null == value?"":value);
    }
    else{
      return value;
    }
  }
  public String R(WcI cell){
    String value = values.j(cell.H,cell.J);
    if(emptyForNull){
      return (null == value?"":value);
    }
    else{
      return value;
    }
  }
  public bool T(WcI range){
    // range.p() is used as a row count from range.H; the result is true only when values.i holds
    // for every one of those rows, and true for a count of 0.
    int end = range.p() + range.H;
    for(int row = range.H;row < end;++row){
      if(!values.i(row)){
        return false;
      }
    }
    return true;
  }
  /// <summary>
  /// Height of row in the unit points * workbook.A() / 72, truncated. Returns -1 when any of the
  /// following count-1 rows converts to a different value. Example: 15 points with dpi 96 gives 20;
  /// count 0 or 1 returns just that row's value.
  /// </summary>
  public int K(int row,int count){
    int dpi = workbook.A();
    int height = ((int)(RowHeight(row) * dpi / 72));
    for(int i = row + 1;i < row + count;++i){
      int other = ((int)(RowHeight(i) * dpi / 72));
      if(other != height){
        return -1;
      }
    }
    return height;
  }
  /// <summary>
  /// Dw.j returns -1 for a row with no recorded height, and the sum with 1 tests for exactly that
  /// marker before using the sheet default.
  /// </summary>
  private double RowHeight(int row){
    double height = rowColumnInfo.j(row);
    if(0 == (height + 1)){
      height = defaultRowHeight;
    }
    return height;
  }
  /// <summary>
  /// Width of col scaled by workbook.E() and truncated, or -1 when any of the next count-1 columns
  /// scales differently. Example: 8.43 * 7 = 59.01, which gives 59.
  /// </summary>
  public int T(int col,int count){
    int charWidth = workbook.E();
    int width = ((int)(ColumnWidth(col) * charWidth));
    for(int i = col + 1;i < col + count;++i){
      int other = ((int)(ColumnWidth(i) * charWidth));
      if(other != width){
        return -1;
      }
    }
    return width;
  }
  /// <summary>
  /// Same -1 marker test as RowHeight, falling back to the sheet's default column width.
  /// </summary>
  private double ColumnWidth(int col){
    double width = rowColumnInfo.i(col);
    if(0 == (width + 1)){
      width = defaultColumnWidth;
    }
    return width;
  }
  public Wcf PP(int col){
    Wcf format = rowColumnInfo.z(col);
    return format;
  }
  public String TL(){
    return values.Y();
  }
  /// <summary>
  /// Starts from the range parsed out of cellTypes.Y() and widens only its column bounds so that
  /// every column with a Dw record falls inside it; rows are left as parsed.
  /// </summary>
  public String TT(){
    WcI range = new WcI(0,0);
    WcI.G(cellTypes.Y(),range);
    int[] col = new int[1];
    Dw.DH[] info = new Dw.DH[1];
    // Resets the single shared Dw cursor; n with kind 1 then yields each non-null column record in
    // index order.
    rowColumnInfo.ui(0);
    while(rowColumnInfo.n(col,((object[]) info),1)){
      if(col[0] < range.J){
        range.J = col[0];
      }
      if(col[0] > range.t){
        range.t = col[0];
      }
    }
    return range.O();
  }
  /// <summary>
  /// Highest column index holding a value in the row, scanning columns 0 to 16383; returns 0 both
  /// for an empty row and for a row whose only value sits in column 0.
  /// </summary>
  public int Pv(int row){
    int[] rows = new int[1];
    int[] cols = new int[1];
    object[] found = new object[1];
    int max = 0;
    values.V(new WcI(row,0,row,16383));
    while(values.Hy(rows,cols,found)){
      if(cols[0] > max){
        max = cols[0];
      }
    }
    return max;
  }
  /// <summary>
  /// Highest row index holding a value in the column, scanning rows 0 to 1048575, with the same 0
  /// result for no value.
  /// </summary>
  public int PJ(int col){
    int[] rows = new int[1];
    int[] cols = new int[1];
    object[] found = new object[1];
    int max = 0;
    values.V(new WcI(0,col,1048575,col));
    while(values.Hy(rows,cols,found)){
      if(rows[0] > max){
        max = rows[0];
      }
    }
    return max;
  }
  public void Po(String name){
    sheetName = name;
  }
  public void PD(String key){
    sheetKey = key;
  }
  public void Ph(bool value){
    visible = value;
  }
  public void PK(bool value){
    emptyForNull = value;
  }
  public void PW(int count){
    // Rejects counts below 0 or above 1048575 with error 503; row records and row type codes at
    // index count and above are dropped by Dw.uR.
    if(count < 0 || count > 1048575){
      throw new WWf(503,"Invalid row count. Valid values are 1-" + 1048575 + ".");
    }
    values.n(count);
    this.cellStyles.n(count);
    rowColumnInfo.uR(count);
    cellTypes.n(count);
    cellBorders.n(count);
  }
  public void PF(int count){
    // Column counterpart with the limit 16383 and error 504; Dw.uT drops column records and column
    // type codes at index count and above.
    if(count < 0 || count > 16383){
      throw new WWf(504,"Invalid column count. Valid values are 1-" + 16383 + ".");
    }
    values.R(count);
    this.cellStyles.R(count);
    rowColumnInfo.uT(count);
    cellTypes.R(count);
    cellBorders.R(count);
  }
  /// <summary>
  /// Writes value through Y and registers it with formulas.K for each target cell. A single-cell
  /// range is written directly. A dta 0 range writes the cells listed by mergedRanges.h and every
  /// cell inside each block listed by mergedRanges.S. Ranges with dta 1 or 2 are first split into
  /// parts, and the blocks of each part are filled the same way.
  /// </summary>
  public void p(WcI range,String value){
    if(range.S()){
      this.Y(range.H,range.J,value);
      formulas.K(this.sheetIndex,range.H,range.J,value);
    }
    else if(0 == range.dta){
      cup cells = mergedRanges.h(range);
      for(int i = 0;i < cells.O();++i){
        WcI cell = (WcI) cells.C(i);
        this.Y(cell.H,cell.J,value);
        formulas.K(this.sheetIndex,cell.H,cell.J,value);
      }
      cup blocks = mergedRanges.S(range);
      for(int i = 0;i < blocks.O();++i){
        WcI block = (WcI) blocks.C(i);
        for(int row = block.H;row <= block.L;++row){
          for(int col = block.J;col <= block.t;++col){
            this.Y(row,col,value);
            formulas.K(this.sheetIndex,row,col,value);
          }
        }
      }
    }
    else{
      // Starts empty, so for any dta other than 1 or 2 only the cells listed by mergedRanges.h are
      // written.
      cup parts = new cup();
      if(1 == range.dta){
        parts = mergedRanges.U(range);
      }
      if(2 == range.dta){
        parts = mergedRanges.Y(range);
      }
      cup cells = mergedRanges.h(range);
      for(int j = 0;j < cells.O();++j){
        WcI cell = (WcI) cells.C(j);
        this.Y(cell.H,cell.J,value);
        formulas.K(this.sheetIndex,cell.H,cell.J,value);
      }
      for(int i = 0;i < parts.O();++i){
        WcI part = (WcI) parts.C(i);
        cup blocks = mergedRanges.S(part);
        for(int j = 0;j < blocks.O();++j){
          WcI block = (WcI) blocks.C(j);
          for(int row = block.H;row <= block.L;++row){
            for(int col = block.J;col <= block.t;++col){
              this.Y(row,col,value);
              formulas.K(this.sheetIndex,row,col,value);
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Stores a value converted by the cell's type code. Before that, a resolved format code that is
  /// non-empty, not "0" and not in the "General" or "Text" category forces the cell to type 1.
  /// </summary>
  public void Y(int row,int col,Object value){
    String formatCode = this.ResolveStyle(row,col).z();
    if(formatCode.Length > 0 && !formatCode.Equals("0")){
      String category = WSG.C(formatCode);
      if(!category.Equals("General") && !category.Equals("Text")){
        cellTypes.O(row,col,((Object) 1));
      }
    }
    // inherited is true whenever the cell had no code of its own, and whatever code the fallback
    // finds (row, column or 0) is then written to the cell, so later reads no longer depend on row
    // or column codes.
    bool inherited = false;
    Object type = cellTypes.@or(row,col);
    if(null == type){
      inherited = true;
      type = rowColumnInfo.q(row);
    }
    if(null == type){
      type = rowColumnInfo.b(col);
    }
    if(null == type){
      type = ((Object) 0);
    }
    if(inherited){
      cellTypes.O(row,col,((Object) type));
    }
    int typeCode = ((int) type);
    String text = null;
    // A WXJ contributes its o text for the numeric and boolean conversions, but the final else
    // branch still stores the WXJ object itself.
    if(value is WXJ){
      text = ((WXJ) value).o;
    }
    else{
      text = ((String) value);
    }
    if(1 == typeCode){
      StoreNumber(text,row,col);
    }
    else if(2 == typeCode){
      // "0" and whatever cuZ.U matches against "false" store "0"; every other text stores "1".
      // Example: "yes" becomes "1".
      if(text.Equals("0") || cuZ.U(text,"false")){
        values.O(row,col,((Object) "0"));
      }
      else{
        values.O(row,col,((Object) "1"));
      }
    }
    else{
      values.O(row,col,((Object) value));
    }
  }
  /// <summary>
  /// Sets the type code for a range. A dta 0 range sets each cell through j, which also converts
  /// the cell's existing text. Ranges with dta 1 (whole rows) or 2 (whole columns) record the code
  /// on the column or row defaults and rewrite the cell entries that already exist inside each
  /// part.
  /// </summary>
  public void O(WcI range,int type){
    if(0 == range.dta){
      for(int row = range.H;row <= range.L;++row){
        for(int col = range.J;col <= range.t;++col){
          j(row,col,type);
        }
      }
    }
    else if(1 == range.dta){
      cup parts = mergedRanges.U(range);
      // range.b() is used as a column count starting at range.J.
      rowColumnInfo.m(range.J,range.b(),((Object) type));
      for(int i = 0;i < parts.O();++i){
        WcI part = (WcI) parts.C(i);
        FillRange(part,cellTypes,((Object) type));
        int[] row = new int[1];
        object[] found = new object[1];
        // Walks the row type codes (kind 2) from the part's first row. For each typed row up to
        // part.L, every cell in the part's columns gets the new code, so those cells no longer
        // inherit the row's code. The walk stops at the first typed row past part.L.
        rowColumnInfo.ui(part.H);
        while(rowColumnInfo.n(row,found,2)){
          if(row[0] <= part.L){
            for(int col = part.J;col <= part.t;++col){
              cellTypes.O(row[0],col,((Object) type));
            }
          }
          if(row[0] > part.L){
            break;
          }
        }
      }
    }
    else if(2 == range.dta){
      cup parts = mergedRanges.Y(range);
      // range.p() is used as a row count starting at range.H.
      rowColumnInfo.E(range.H,range.p(),((Object) type));
      for(int i = 0;i < parts.O();++i){
        WcI part = (WcI) parts.C(i);
        FillRange(part,cellTypes,((Object) type));
      }
    }
  }
  /// <summary>
  /// Records the type and, for codes 1 and 2, converts text already stored in the cell; other codes
  /// leave the value untouched. A cell with no value only gets the code.
  /// </summary>
  public void j(int row,int col,int type){
    cellTypes.O(row,col,((Object) type));
    if(1 == type || 2 == type){
      String text = (String) values.@or(row,col);
      if(null != text){
        if(1 == type){
          StoreNumber(text,row,col);
        }
        if(2 == type){
          if(text.Equals("0") || cuZ.U(text,"false")){
            values.O(row,col,((Object) "0"));
          }
          else{
            values.O(row,col,((Object) "1"));
          }
        }
      }
    }
  }
  /// <summary>
  /// Stores format.n() as the cell's style and format.V() as its border, then makes sure the cell
  /// has a type code so BuildSheetData, which walks type codes, will write it.
  /// </summary>
  public void i(int row,int col,Wcf format){
    this.cellStyles.O(row,col,((Object) format.n()));
    cellBorders.O(row,col,((Object) format.V()));
    Av(row,col);
  }
  /// <summary>
  /// After recording row data, a type code is ensured at column 0 of each row, because rows are
  /// only written when some cell in them has a type entry; without it a custom height or hidden
  /// flag would not reach the output.
  /// </summary>
  public void G(int row,int count,double height,bool custom,bool hidden){
    rowColumnInfo.l(row,count,height,custom,hidden);
    for(int i = 0;i < count;++i){
      Av(row + i,0);
    }
  }
  /// <summary>
  /// Same column 0 type entry as above, so a row with only a row-level format is still written.
  /// </summary>
  public void l(int row,Wcf format){
    rowColumnInfo.n(row,format);
    Av(row,0);
  }
  /// <summary>
  /// No cell entry is needed here, because BuildColumns reads column records directly from
  /// rowColumnInfo.
  /// </summary>
  public void C(int col,int count,double width,bool custom,bool hidden){
    rowColumnInfo.b(col,count,width,custom,hidden);
  }
  public void b(int col,Wcf format){
    rowColumnInfo.A(col,format);
  }
  public void h(int row,int col,WWV.Dn comment){
    // Comments are keyed by WSd.n of the row and column, and PA, PC and Pq build the same key from
    // a cell.
    comments.E(WSd.n(row,col),comment);
  }
  public void Pu(bool value){
    keepDataValidations = value;
  }
  /// <summary>
  /// Only the cell's own style and border are used; returns null when the cell has neither.
  /// </summary>
  public Wcf n(int row,int col){
    CellFont style = (CellFont) this.cellStyles.@or(row,col);
    Wct border = (Wct) cellBorders.@or(row,col);
    if(null == style && null == border){
      return null;
    }
    return new Wcf(style,border);
  }
  /// <summary>
  /// Inserts count columns at col. After shifting the stores, and only when col &gt; 0 and
  /// workbook.C() is true, the new columns take formatting from the column on the left. Cell styles
  /// are copied row by row, and cell borders are merged with the cell now at col+count. The column
  /// border, column style and width, custom and hidden flags are carried over too.
  /// </summary>
  public void w(int col,int count){
    values.U(col,count);
    this.cellStyles.U(col,count);
    rowColumnInfo.m(col,count);
    cellTypes.U(col,count);
    cellBorders.U(col,count);
    comments.R(col,count);
    if(col > 0 && workbook.C()){
      int[] rows = new int[1];
      int[] cols = new int[1];
      object[] found = new object[1];
      this.cellStyles.V(new WcI(0,col - 1,1048575,col - 1));
      while(this.cellStyles.Hy(rows,cols,found)){
        CellFont style = (CellFont) found[0];
        if(null != style){
          for(int i = 0;i < count;++i){
            this.cellStyles.O(rows[0],col + i,style.Y());
            Av(rows[0],col + i);
          }
        }
      }
      cellBorders.V(new WcI(0,col - 1,1048575,col - 1));
      while(cellBorders.Hy(rows,cols,found)){
        Wct before = (Wct) found[0];
        // After the shift, col+count holds the cell that was at col; a border is written only when
        // both neighbours have one, and MergeBorders keeps just the sides they share.
        Wct after = (Wct) cellBorders.@or(rows[0],col + count);
        if(null == before || null == after){
          continue;
        }
        Wct mergedCell = MergeBorders(after,before);
        for(int i = 0;i < count;++i){
          cellBorders.O(rows[0],col + i,mergedCell.n());
          Av(rows[0],col + i);
        }
      }
      Wct leftBorder = rowColumnInfo.uq(col - 1);
      Wct rightBorder = rowColumnInfo.uq(col + count);
      if(null != leftBorder && null != rightBorder){
        Wct mergedColumn = MergeBorders(leftBorder,rightBorder);
        for(int i = 0;i < count;++i){
          rowColumnInfo.U(col + i,mergedColumn.n());
        }
      }
      CellFont leftStyle = rowColumnInfo.uj(col - 1);
      if(null != leftStyle){
        for(int i = 0;i < count;++i){
          rowColumnInfo.b(col + i,leftStyle.Y());
        }
      }
      Dw.DH leftInfo = rowColumnInfo.d(col - 1);
      if(null != leftInfo){
        rowColumnInfo.b(col,count,leftInfo.f,leftInfo.u,leftInfo.n);
      }
    }
    // Ranges starting at or after col move right by count; ranges that contain col past their
    // first column widen. Example: J=2,t=4 with an insert of 2 at col 3 becomes 2..6, while
    // J=5,t=6 becomes 7..8.
    for(int i = 0;i < mergedRanges.K();++i){
      WcI range = mergedRanges.x(i);
      if(col <= range.J){
        range.J = range.J + count;
        range.t = range.t + count;
      }
      else if(col > range.J && col <= range.t){
        range.t = range.t + count;
      }
    }
    // A frozen column to the right of col moves right by count but is capped at one below the
    // column bound. Example: J=3, insert 2 at col 1 gives 5.
    if(!WcI.f.Equals(frozenPane) && frozenPane.J > col){
      if(frozenPane.J + count >= d()){
        frozenPane.J = frozenPane.t = (d() - 1);
      }
      else{
        frozenPane.J = frozenPane.t = frozenPane.J + count;
      }
    }
  }
  /// <summary>
  /// Row counterpart of the column insert: stores shift, and when row &gt; 0 and workbook.C() is
  /// true, the new rows copy styles, merged borders, row style and height, custom and hidden flags
  /// from the row above.
  /// </summary>
  public void C(int row,int count){
    values.n(row,count);
    this.cellStyles.n(row,count);
    rowColumnInfo.O(row,count);
    cellTypes.n(row,count);
    cellBorders.n(row,count);
    comments.n(row,count);
    if(row > 0 && workbook.C()){
      int[] rows = new int[1];
      int[] cols = new int[1];
      object[] found = new object[1];
      this.cellStyles.V(new WcI(row - 1,0,row - 1,16383));
      while(this.cellStyles.Hy(rows,cols,found)){
        CellFont style = (CellFont) found[0];
        if(null != style){
          for(int i = 0;i < count;++i){
            this.cellStyles.O(row + i,cols[0],style.Y());
            Av(row + i,cols[0]);
          }
        }
      }
      cellBorders.V(new WcI(row - 1,0,row - 1,16383));
      while(cellBorders.Hy(rows,cols,found)){
        Wct before = (Wct) found[0];
        Wct after = (Wct) cellBorders.@or(row + count,cols[0]);
        if(null == before || null == after){
          continue;
        }
        Wct mergedCell = MergeBorders(after,before);
        for(int i = 0;i < count;++i){
          cellBorders.O(row + i,cols[0],((Object) mergedCell));
          Av(row + i,cols[0]);
        }
      }
      Wct upperBorder = rowColumnInfo.n(row - 1);
      Wct lowerBorder = rowColumnInfo.n(row + count);
      if(null != upperBorder && null != lowerBorder){
        Wct mergedRow = MergeBorders(upperBorder,lowerBorder);
        for(int i = 0;i < count;++i){
          rowColumnInfo.p(row + i,mergedRow.n());
        }
      }
      CellFont upperStyle = rowColumnInfo.G(row - 1);
      if(null != upperStyle){
        for(int i = 0;i < count;++i){
          rowColumnInfo.w(row + i,upperStyle.Y());
        }
      }
      Dw.DA upperInfo = rowColumnInfo.R(row - 1);
      if(null != upperInfo){
        rowColumnInfo.l(row,count,upperInfo.R,upperInfo.n,upperInfo.w);
      }
    }
    // Ranges starting at or below row shift down by count; ranges containing row past their first
    // row grow at the bottom.
    for(int i = 0;i < mergedRanges.K();++i){
      WcI range = mergedRanges.x(i);
      if(row <= range.H){
        range.H = range.H + count;
        range.L = range.L + count;
      }
      else if(row > range.H && row <= range.L){
        range.L = range.L + count;
      }
    }
    // A frozen row below the insert point moves down by count, capped at one below the row bound.
    if(!WcI.f.Equals(frozenPane) && frozenPane.H > row){
      if(frozenPane.H + count >= G()){
        frozenPane.H = frozenPane.L = (G() - 1);
      }
      else{
        frozenPane.H = frozenPane.L = frozenPane.H + count;
      }
    }
  }
  /// <summary>
  /// Deletes count columns at col and adjusts merged ranges and the frozen pane. The deleted span
  /// is modelled as a whole-column range (dta 1) so Wce.S can test which merged ranges lie inside
  /// it.
  /// </summary>
  public void d(int col,int count){
    values.O(col,count);
    this.cellStyles.O(col,count);
    rowColumnInfo.j(col,count);
    cellTypes.O(col,count);
    cellBorders.O(col,count);
    comments.m(col,count);
    WcI removed = new WcI(0,col,G(),col + count - 1,1);
    for(int i = 0;i < mergedRanges.K();++i){
      WcI range = mergedRanges.x(i);
      // Ranges inside the deleted span are removed; i is decremented so the range that slides into
      // this index is not skipped.
      if(Wce.S(removed,range)){
        mergedRanges.C(range);
        --i;
      }
      else if(removed.t < range.J){
        range.J = range.J - count;
        range.t = range.t - count;
      }
      else if(removed.t >= range.J && removed.t <= range.t){
        range.t = range.t - count;
        range.J = col < range.J?col:range.J;
      }
      else if(removed.J >= range.J && removed.J <= range.t){
        range.t = removed.t > range.t?removed.J:range.t - count;
      }
    }
    // A frozen column right of col moves left by count. When that would reach zero or below, it is
    // set to 1, or 0 if it was already 0.
    if(!WcI.f.Equals(frozenPane) && frozenPane.J > col){
      if(frozenPane.J - count <= 0){
        frozenPane.J = frozenPane.t = (frozenPane.J == 0?0:1);
      }
      else{
        frozenPane.J = frozenPane.t = frozenPane.J - count;
      }
    }
  }
  /// <summary>
  /// Row counterpart of column deletion, with the deleted span modelled as a whole-row range (dta
  /// 2) up to the column bound.
  /// </summary>
  public void h(int row,int count){
    values.G(row,count);
    this.cellStyles.G(row,count);
    rowColumnInfo.E(row,count);
    cellTypes.G(row,count);
    cellBorders.G(row,count);
    comments.T(row,count);
    WcI removed = new WcI(row,0,row + count - 1,d(),2);
    for(int i = 0;i < mergedRanges.K();++i){
      WcI range = mergedRanges.x(i);
      if(Wce.S(removed,range)){
        mergedRanges.C(range);
        --i;
      }
      else if(removed.L < range.H){
        range.H = range.H - count;
        range.L = range.L - count;
      }
      else if(removed.L >= range.H && removed.L <= range.L){
        range.L = range.L - count;
        range.H = row < range.H?row:range.H;
      }
      else if(removed.H >= range.H && removed.H <= range.L){
        range.L = removed.L > range.L?removed.H:range.L - count;
      }
    }
    if(!WcI.f.Equals(frozenPane) && frozenPane.H > row){
      if(frozenPane.H - count <= 0){
        frozenPane.H = frozenPane.L = (frozenPane.H == 0?0:1);
      }
      else{
        frozenPane.H = frozenPane.L = frozenPane.H - count;
      }
    }
  }
  /// <summary>
  /// Auto-fits each column in the range. It starts from the current scaled width and raises it to
  /// the widest measured text among the column's values, using each cell's resolved font and dpi.
  /// It then stores width / workbook.E() as a custom width, so columns only grow and never shrink.
  /// </summary>
  public void PL(WcI range){
    int[] rows = new int[1];
    int[] cols = new int[1];
    object[] found = new object[1];
    int dpi = workbook.A();
    for(int col = range.J;col <= range.t;++col){
      int width = T(col,1);
      values.V(new WcI(0,col,1048575,col));
      while(values.Hy(rows,cols,found)){
        String text = A(rows[0],cols[0]);
        CellFont style = this.ResolveStyle(rows[0],cols[0]);
        if(text.Length > 0){
          int needed = WSd.T(style.T(),((int) style.U()),dpi,text);
          if(needed > width){
            width = needed;
          }
        }
      }
      C(col,1,(double) width / workbook.E(),true,false);
    }
  }
  /// <summary>
  /// Auto-fits row heights the same way from measured text heights and stores the result converted
  /// back to points via * 72 / dpi, again only growing the row.
  /// </summary>
  public void PN(WcI range){
    int[] rows = new int[1];
    int[] cols = new int[1];
    object[] found = new object[1];
    int dpi = workbook.A();
    for(int row = range.H;row <= range.L;++row){
      int height = K(row,1);
      values.V(new WcI(row,0,row,16383));
      while(values.Hy(rows,cols,found)){
        String text = A(rows[0],cols[0]);
        CellFont style = this.ResolveStyle(rows[0],cols[0]);
        if(text.Length > 0){
          int needed = WSd.q(style.T(),((int) style.U()),dpi,text);
          if(needed > height){
            height = needed;
          }
        }
      }
      G(row,1,(((double) height) * 72 / workbook.A()),true,false);
    }
  }
  public void PE(WSe source){
    // parsed is set only after the reader returns, so an exception while parsing leaves h() false.
    sheetReader.G(source);
    parsed = true;
  }
  public void G(ckS output,bool keepLayout){
    sheetReader.U(output,keepLayout);
  }
  /// <summary>
  /// Loads the sheet's related parts. The sheet's rels file is read first, because every later
  /// target is looked up through relationships by kind number. Each target is re-rooted under a
  /// fixed folder and read only if that archive entry exists.
  /// </summary>
  public void q(WSX archive,String relsPath){
    if(archive.E(relsPath)){
      this.relationships.G(archive.K(relsPath));
    }
    String commentsPath = this.relationships.n(4);
    if(!pO.YF(commentsPath)){
      // The tail cut at the last slash keeps the slash, so the prefix carries none; the variants
      // below that add 1 drop it and build their own separator.
      commentsPath = "xl" + cuZ.l(commentsPath,commentsPath.LastIndexOf("/"));
      if(archive.E(commentsPath)){
        comments.G(archive.K(commentsPath));
      }
    }
    String vmlPath = this.relationships.n(6);
    if(!pO.YF(vmlPath)){
      vmlPath = "xl/drawings" + cuZ.l(vmlPath,vmlPath.LastIndexOf("/"));
      if(archive.E(vmlPath)){
        vmlDrawing.G(archive.K(vmlPath));
      }
    }
    String printerPath = this.relationships.n(7);
    if(!pO.YF(printerPath)){
      printerPath = "xl/printerSettings" + cuZ.l(printerPath,printerPath.LastIndexOf("/"));
      if(archive.E(printerPath)){
        // Printer settings are read through a WSR opened on the entry; any failure while handing
        // its data to printerSettings is rethrown wrapped in WWf.
        WSR reader = new WSR(archive.K(printerPath).s);
        reader.tF(printerPath);
        reader.Ps();
        try{
          printerSettings.n(reader.h());
        }
        catch(Exception ex){
          throw new WWf(ex);
        }
        reader.PL();
      }
    }
    String drawingPath = this.relationships.n(8);
    if(!pO.YF(drawingPath)){
      drawingPath = "xl/drawings" + cuZ.l(drawingPath,drawingPath.LastIndexOf("/"));
      if(archive.E(drawingPath)){
        drawings.G(archive.K(drawingPath));
      }
      // The drawing's own rels file is found from the drawing's file name, and drawings.G loads it
      // together with the archive so chart parts can be resolved.
      String drawingRels = "xl/drawings/_rels/" + cuZ.l(drawingPath,drawingPath.LastIndexOf("/") + 1) + ".rels";
      if(archive.E(drawingRels)){
        drawings.G(archive,drawingRels);
      }
    }
    cup tableParts = this.relationships.p(5);
    if(tableParts.O() > 0){
      int tableCount = tableParts.O();
      for(int i = 0;i < tableCount;++i){
        String tablePath = ((String) tableParts.C(i));
        tablePath = "xl/tables" + cuZ.l(tablePath,tablePath.LastIndexOf("/"));
        if(archive.E(tablePath)){
          tables.j(tablePath,archive.K(tablePath));
        }
      }
    }
    // Every pivot target is registered with its file name and rels name even when its part is
    // missing, because z later writes each pivot back under those names.
    cup pivotParts = this.relationships.p(12);
    int pivotCount = pivotParts.O();
    for(int i = 0;i < pivotCount;++i){
      WSf pivot = new WSf();
      String fileName = ((String) pivotParts.C(i));
      fileName = cuZ.l(fileName,fileName.LastIndexOf("/") + 1);
      pivot.i(fileName);
      if(archive.E("xl/pivotTables/" + fileName)){
        pivot.y.tJ(archive.K("xl/pivotTables/" + fileName));
      }
      String relsName = fileName + ".rels";
      pivot.b(relsName);
      if(archive.E("xl/pivotTables/_rels/" + relsName)){
        pivot.n.tJ(archive.K("xl/pivotTables/_rels/" + relsName));
      }
      pivotTables.Add(((Object) pivot));
    }
  }
  /// <summary>
  /// Frozen row count, or 0 when no pane is frozen.
  /// </summary>
  public int Tq(){
    if(frozenPane.Equals(WcI.f)){
      return 0;
    }
    return frozenPane.H;
  }
  /// <summary>
  /// Frozen column count, or 0 when no pane is frozen.
  /// </summary>
  public int TG(){
    if(frozenPane.Equals(WcI.f)){
      return 0;
    }
    return frozenPane.J;
  }
  /// <summary>
  /// Copies printer settings and the reader's page setup into target, clearing the target's printer
  /// settings first and wrapping any failure in WWf. Captured elements are appended to the target's
  /// list, so the two sheets end up holding the same element objects.
  /// </summary>
  public void Ps(WSI target){
    target.printerSettings.m();
    try{
      target.printerSettings.n(printerSettings.w());
    }
    catch(Exception ex){
      throw new WWf(ex);
    }
    sheetReader.j(target.sheetReader);
  }
  public void E(WSI source,WcI from,WcI to){
    drawings.i(source.drawings,from,to);
  }
  public void R(WcI from,WcI to){
    mergedRanges.T(from,to);
  }
  public void TJ(){
    mergedRanges.f();
  }
  public bool PA(WcI cell){
    return comments.m(WSd.n(cell.H,cell.J));
  }
  public String PC(WcI cell){
    return comments.T(WSd.n(cell.H,cell.J));
  }
  public void Pq(WcI cell){
    comments.f(WSd.n(cell.H,cell.J));
  }
  public int Tu(){
    return comments.m();
  }
  public int Td(){
    return drawings.G();
  }
  public bool TP(){
    return drawings.x();
  }
  public WcG Py(int index){
    return drawings.G(index);
  }
  public int Ts(){
    return tables.S();
  }
  public int Pb(int index){
    return tables.d(index);
  }
  public String Pm(int index){
    return tables.f(index);
  }
  public String PX(int index){
    // Table reference qualified by this sheet: the name passed through WSd.PF, then "!", then the
    // table's own reference.
    return WSd.PF(sheetName) + "!" + tables.Y(index);
  }
  public String TI(){
    return comments.j();
  }
  /// <summary>
  /// Writes this sheet's related parts and its rels file, numbering rIds from 1 in a fixed order:
  /// printer settings, then the VML and comments pair, then the drawing, then each table, then each
  /// pivot. Example: with printer settings and comments, printer settings get rId1, VML rId2 and
  /// comments rId3. The ids recorded here are the ones Dc.U emits. Any exception is rethrown
  /// wrapped in WWf.
  /// </summary>
  public void z(WSX archive,int number){
    ckS rels  = new ckS();
    int relId = 1;
    rels.Mg("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
    try{
      if(printerSettings.K() > 0){
        // The page setup's r:id is handed to the reader here, so w() can include it when pageSetup
        // is rebuilt.
        sheetReader.w("rId" + relId);
        archive.i( WSd.A("xl/printerSettings/printerSettings{0}.bin",new String[]{WSd.A(number)}),printerSettings.w());
        rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../printerSettings/printerSettings{1}.bin\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings\"/>",new String[]{WSd.A(relId),WSd.A(number)}));
        relId += 1;
      }
      // The VML drawing and the comments part are written only when comments exist, and each takes
      // its own rId.
      if(comments.m() > 0){
        rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../drawings/vmlDrawing{1}.vml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing\"/>",new String[]{WSd.A(relId),WSd.A(number)}));
        legacyDrawingRelId = "rId" + relId;
        relId += 1;
        rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../comments{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments\"/>",new String[]{WSd.A(relId),WSd.A(number)}));
        relId += 1;
        archive.i( WSd.A("xl/comments{0}.xml",new String[]{WSd.A(number)}),pO.FE(comments.C()));
        archive.i( WSd.A("xl/drawings/vmlDrawing{0}.vml",new String[]{WSd.A(number)}),pO.FE(vmlDrawing.n()));
      }
      // The drawing, its rels file and each chart part are written together; chart parts use the
      // names the charts report, not the sheet number.
      if(drawings.x()){
        rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../drawings/drawing{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing\"/>",new String[]{WSd.A(relId),WSd.A(number)}));
        drawingRelId = "rId" + relId;
        archive.i( WSd.A("xl/drawings/drawing{0}.xml",new String[]{WSd.A(number)}),pO.FE(drawings.j()));
        archive.i( WSd.A("xl/drawings/_rels/drawing{0}.xml.rels",new String[]{WSd.A(number)}),pO.FE(drawings.C()));
        int chartCount = drawings.G();
        for(int i = 0;i < chartCount;++i){
          WcG chart = drawings.G(i);
          archive.i("xl/charts/" + chart.G(),pO.FE(chart.O()));
        }
        relId += 1;
      }
      int tableCount = tables.S();
      if(tableCount > 0){
        for(int i = 0;i < tableCount;++i){
          // Tables are numbered by their own table number rather than the sheet number, and each
          // table is told its new rId so the tablePart elements in the sheet XML match.
          int tableNumber = tables.d(i);
          tables.q(i,"rId" + relId);
          rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../tables/table{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/table\"/>",new String[]{WSd.A(relId),WSd.A(tableNumber)}));
          archive.i(WSd.A("xl/tables/table{0}.xml",new String[]{WSd.A(tableNumber)}),pO.FE(tables.m(i)));
          relId += 1;
        }
      }
      for(int i = 0;i < pivotTables.O();++i){
        WSf pivot = (WSf) pivotTables.C(i);
        rels.Mg(WSd.A("<Relationship Id=\"rId{0}\" Target=\"../pivotTables/{1}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotTable\"/>",new String[]{WSd.A(relId),pivot.i()}));
        archive.i("xl/pivotTables/" + pivot.i(),pO.FE(pivot.y.h()));
        archive.i("xl/pivotTables/_rels/" + pivot.b(),pO.FE(pivot.n.h()));
        relId += 1;
      }
      // The rels file is always written, with an empty Relationships element when the sheet has no
      // related parts.
      rels.Mg("</Relationships>");
      archive.i( WSd.A("xl/worksheets/_rels/sheet{0}.xml.rels",new String[]{WSd.A(number)}),pO.FE(rels.ToString()));
    }
    catch(Exception ex){
      throw new WWf(ex);
    }
  }
  /// <summary>
  /// Row indexes whose outline level equals level; PR gives the same for columns.
  /// </summary>
  public cup PI(int level){
    return rowColumnInfo.uG(level);
  }
  public cup PR(int level){
    return rowColumnInfo.un(level);
  }
  public void V(int row,int count,int level){
    rowColumnInfo.C(row,count,level);
  }
  public void x(int col,int count,int level){
    rowColumnInfo.j(col,count,level);
  }
  public cup TK(){
    return pivotTables;
  }
  /// <summary>
  /// Overwrites with value each entry that the store's V/Hy walk yields inside range.
  /// </summary>
  private void FillRange(WcI range,WSQ store,Object value){
    int[] rows = new int[1];
    int[] cols = new int[1];
    object[] found = new object[1];
    store.V(range);
    while(store.Hy(rows,cols,found)){
      store.O(rows[0],cols[0],value);
    }
  }
  /// <summary>
  /// Stores text for a type 1 cell. Text accepted by WSd.PJ is kept as is. Otherwise a successful
  /// parse with formulas.dvo stores the number re-rendered as text. Unless the resolved style's
  /// category is "Date&amp;Time", the cell gets its own style derived from the resolved one with
  /// QG(""). Text that does not parse is kept and the cell drops to type 0.
  /// </summary>
  private void StoreNumber(String text,int row,int col){
    if(WSd.PJ(text)){
      values.O(row,col,((Object) text));
    }
    else{
      double[] number = new double[1];
      if(WSd.h(text,number,formulas.dvo)){
        values.O(row,col,((Object) ("" + number[0])));
        CellFont style = this.ResolveStyle(row,col);
        String category = WSG.C(style.z());
        if(!category.Equals("Date&Time")){
          style = style.Y();
          style.QG("");
          this.cellStyles.O(row,col,((Object) style));
        }
      }
      else{
        values.O(row,col,((Object) text));
        cellTypes.O(row,col,((Object) 0));
      }
    }
  }
  /// <summary>
  /// Own border, else the row's, else the column's; may return null, unlike ResolveStyle.
  /// </summary>
  private Wct ResolveBorder(int row,int col){
    Wct border = (Wct) cellBorders.@or(row,col);
    if(null == border){
      border = rowColumnInfo.n(row);
      if(null == border){
        border = rowColumnInfo.uq(col);
      }
    }
    return border;
  }
  /// <summary>
  /// Own style, else the row's, else the column's, else the workbook's default style via ll().O(),
  /// else CellFont.dtx, so the result is never null.
  /// </summary>
  private CellFont ResolveStyle(int row,int col){
    CellFont style = (CellFont) cellStyles.@or(row,col);
    if(null == style){
      style = rowColumnInfo.G(row);
      if(null == style){
        style = rowColumnInfo.uj(col);
      }
    }
    if(null == style && null != workbook.ll().O()){
      style = ((CellFont) workbook.ll().O().n());
    }
    if(null == style){
      style = CellFont.dtx;
    }
    return style;
  }
  /// <summary>
  /// Gives a cell a type code only if it has none: the row's code, else the column's, else 0. A
  /// code already present is never replaced.
  /// </summary>
  public void Av(int row,int col){
    Object type = cellTypes.@or(row,col);
    if(null != type){
      return;
    }
    type = rowColumnInfo.q(row);
    if(null != type){
      cellTypes.O(row,col,type);
    }
    else{
      type = rowColumnInfo.b(col);
      if(null != type){
        cellTypes.O(row,col,type);
      }
      else{
        cellTypes.O(row,col,((Object) 0));
      }
    }
  }
  /// <summary>
  /// Starts from a copy of basis. For each of the four style and color pairs where other differs
  /// from basis, that pair is reset to 0 and a fixed color string, so only sides identical in both
  /// inputs survive.
  /// </summary>
  private Wct MergeBorders(Wct other,Wct basis){
    Wct result = ((Wct) basis.n());
    if(basis.dsy != other.dsy || !basis.J.Equals(other.J)){
      result.dsy = 0;
      result.J = "auto=;indexed=;rgb=;tint=;theme=";
    }
    if(basis.X != other.X || !basis.v.Equals(other.v)){
      result.X = 0;
      result.v = "auto=;indexed=;rgb=;tint=;theme=";
    }
    if(basis.j != other.j || !basis.G.Equals(other.G)){
      result.j = 0;
      result.G = "auto=;indexed=;rgb=;tint=;theme=";
    }
    if(basis.M != other.M || !basis.P.Equals(other.P)){
      result.M = 0;
      result.P = "auto=;indexed=;rgb=;tint=;theme=";
    }
    return result;
  }
/// <summary>
/// Row and column records in lists indexed directly by row or column, with null for unset
/// positions, plus parallel lists of type codes. Reads past the end return -1 or null. Writes call
/// WSd.T on the list with the needed end index before reading or setting the position.
/// </summary>
internal sealed class Dw{
  private cup rows = null;
  private cup columns = null;
  private cup rowTypes = null;
  private cup columnTypes = null;
  /// <summary>
  /// One cursor shared by all kinds of n() walks; ui resets it, so two walks cannot run
  /// interleaved.
  /// </summary>
  private int cursor = 0;
  public Dw(){
    rows = new cup();
    columns = new cup();
    rowTypes = new cup();
    columnTypes = new cup();
  }
  public void d(){
    rows.Clear();
    columns.Clear();
    rowTypes.Clear();
    columnTypes.Clear();
  }
  /// <summary>
  /// -1 means no recorded height, both past the end of the list and for a null entry.
  /// </summary>
  public double j(int row){
    if(row >= rows.O()){
      return -1;
    }
    return (null == rows.C(row)?-1:((DA) rows.C(row)).R);
  }
  public Object q(int row){
    if(row >= rowTypes.O()){
      return null;
    }
    return rowTypes.C(row);
  }
  public DA R(int row){
    if(row >= rows.O()){
      return null;
    }
    return (DA) rows.C(row);
  }
  /// <summary>
  /// Returns a Wcf only when the row record has a style or a border, else null.
  /// </summary>
  public Wcf T(int row){
    DA info = null;
    if(row < rows.O()){
      info = (DA) rows.C(row);
    }
    if(null == info || (null == info.d && null == info.D)){
      return null;
    }
    return new Wcf(info.D,info.d);
  }
  public CellFont G(int row){
    if(row >= rows.O()){
      return null;
    }
    DA info = (DA) rows.C(row);
    return (null == info?null:info.D);
  }
  public Wct n(int row){
    if(row >= rows.O()){
      return null;
    }
    DA info = (DA) rows.C(row);
    return (null == info?null:info.d);
  }
  /// <summary>
  /// -1 means no recorded width, mirroring j for rows.
  /// </summary>
  public double i(int col){
    if(col >= columns.O()){
      return -1;
    }
    return (null == columns.C(col)?-1:((DH) columns.C(col)).f);
  }
  public Object b(int col){
    if(col >= columnTypes.O()){
      return null;
    }
    return columnTypes.C(col);
  }
  public DH d(int col){
    if(col >= columns.O()){
      return null;
    }
    return (DH) columns.C(col);
  }
  /// <summary>
  /// Column counterpart of T: a Wcf only when the column has a style or a border.
  /// </summary>
  public Wcf z(int col){
    DH info = null;
    if(col < columns.O()){
      info = (DH) columns.C(col);
    }
    if(null == info || (null == info.j && null == info.G)){
      return null;
    }
    return new Wcf(info.j,info.G);
  }
  public CellFont uj(int col){
    if(col >= columns.O()){
      return null;
    }
    DH info = (DH) columns.C(col);
    return (null == info?null:info.j);
  }
  public Wct uq(int col){
    if(col >= columns.O()){
      return null;
    }
    DH info = (DH) columns.C(col);
    return (null == info?null:info.G);
  }
  /// <summary>
  /// Creates missing row records for each of the count rows and sets height, custom and hidden on
  /// all of them.
  /// </summary>
  public void l(int row,int count,double height,bool custom,bool hidden){
    WSd.T(rows,row + count);
    for(int i = 0;i < count;++i){
      DA info = (DA) rows.C(row + i);
      if(null == info){
        info = new DA();
        rows.f(info,row + i);
      }
      info.R = height;
      info.n = custom;
      info.w = hidden;
    }
  }
  /// <summary>
  /// Sets the same type code on count consecutive rows.
  /// </summary>
  public void E(int row,int count,Object type){
    WSd.T(rowTypes,row + count);
    for(int i = 0;i < count;++i){
      rowTypes.f(type,row + i);
    }
  }
  public void n(int row,Wcf format){
    WSd.T(rows,row);
    DA info = (DA) rows.C(row);
    if(null == info){
      info = new DA();
      rows.f(info,row);
    }
    info.d = format.V();
    info.D = format.n();
  }
  public void w(int row,CellFont style){
    WSd.T(rows,row);
    DA info = (DA) rows.C(row);
    if(null == info){
      info = new DA();
      rows.f(info,row);
    }
    info.D = style;
  }
  public void p(int row,Wct border){
    WSd.T(rows,row);
    DA info = (DA) rows.C(row);
    if(null == info){
      info = new DA();
      rows.f(info,row);
    }
    info.d = border;
  }
  /// <summary>
  /// Creates missing column records and sets width, custom and hidden on each of the count columns.
  /// </summary>
  public void b(int col,int count,double width,bool custom,bool hidden){
    WSd.T(columns,col + count);
    for(int i = 0;i < count;++i){
      DH info = (DH) columns.C(col + i);
      if(null == info){
        info = new DH();
        columns.f(info,col + i);
      }
      info.u = custom;
      info.f = width;
      info.n = hidden;
    }
  }
  public void m(int col,int count,Object type){
    WSd.T(columnTypes,col + count);
    for(int i = 0;i < count;++i){
      columnTypes.f(type,col + i);
    }
  }
  public void A(int col,Wcf format){
    WSd.T(columns,col);
    DH info = (DH) columns.C(col);
    if(null == info){
      info = new DH();
      columns.f(info,col);
    }
    info.G = format.V();
    info.j = format.n();
  }
  public void b(int col,CellFont style){
    WSd.T(columns,col);
    DH info = (DH) columns.C(col);
    if(null == info){
      info = new DH();
      columns.f(info,col);
    }
    info.j = style;
  }
  public void U(int col,Wct border){
    WSd.T(columns,col);
    DH info = (DH) columns.C(col);
    if(null == info){
      info = new DH();
      columns.f(info,col);
    }
    info.G = border;
  }
  /// <summary>
  /// Drops every row record and row type code at index count and above; E removes from both lists,
  /// stopping where a list ends.
  /// </summary>
  public void uR(int count){
    if(rows.O() > count){
      E(count,rows.O() - count);
    }
    if(rowTypes.O() > count){
      E(count,rowTypes.O() - count);
    }
  }
  /// <summary>
  /// Column counterpart of uR.
  /// </summary>
  public void uT(int count){
    if(columns.O() > count){
      j(count,columns.O() - count);
    }
    if(columnTypes.O() > count){
      j(count,columnTypes.O() - count);
    }
  }
  public void m(int col,int count){
    InsertEntries(columns,col,count);
    InsertEntries(columnTypes,col,count);
  }
  public void O(int row,int count){
    InsertEntries(rows,row,count);
    InsertEntries(rowTypes,row,count);
  }
  /// <summary>
  /// Sets the outline level on count rows, creating records where needed.
  /// </summary>
  public void C(int row,int count,int level){
    WSd.T(rows,row + count);
    for(int i = 0;i < count;++i){
      DA info = (DA) rows.C(row + i);
      if(null == info){
        info = new DA();
        rows.f(info,row + i);
      }
      info.l = level;
    }
  }
  /// <summary>
  /// Sets the outline level on count columns, creating records where needed.
  /// </summary>
  public void j(int col,int count,int level){
    WSd.T(columns,col + count);
    for(int i = 0;i < count;++i){
      DH info = (DH) columns.C(col + i);
      if(null == info){
        info = new DH();
        columns.f(info,col + i);
      }
      info.dwy = level;
    }
  }
  public void j(int col,int count){
    this.RemoveEntries(columns,col,count);
    this.RemoveEntries(columnTypes,col,count);
  }
  public void E(int row,int count){
    this.RemoveEntries(rows,row,count);
    this.RemoveEntries(rowTypes,row,count);
  }
  public cup uG(int level){
    cup result = new cup();
    int count = rows.O();
    for(int i = 0;i < count;++i){
      DA info = (DA) rows.C(i);
      if(null != info && info.l == level){
        result.Add(((Object) i));
      }
    }
    return result;
  }
  public cup un(int level){
    cup result = new cup();
    int count = columns.O();
    for(int i = 0;i < count;++i){
      DH info = (DH) columns.C(i);
      if(null != info && info.dwy == level){
        result.Add(((Object) i));
      }
    }
    return result;
  }
  public void ui(int start){
    cursor = start;
  }
  /// <summary>
  /// Returns the next non-null entry at or after the cursor from the list chosen by kind (0 rows, 1
  /// columns, 2 row types, 3 column types; any other kind returns false), then moves the cursor
  /// past it. Example: rows [null, A, null, B] from cursor 0 yield index 1, then index 3, then
  /// false.
  /// </summary>
  public bool n(int[] index,Object[] item,int kind){
    cup list;
    if(1 == kind){
      list = columns;
    }
    else if(0 == kind){
      list = rows;
    }
    else if(3 == kind){
      list = columnTypes;
    }
    else if(2 == kind){
      list = rowTypes;
    }
    else
    return false;
    Object found = null;
    while(cursor < list.O()){
      found = list.C(cursor);
      if(null == found){
        ++cursor;
        continue;
      }
      break;
    }
    if(null != found){
      item[0] = found;
      index[0] = cursor;
      ++cursor;
    }
    return (null != found);
  }
  /// <summary>
  /// Inserts null placeholders only when start lies inside the list; positions past the end are
  /// already unset, so nothing is needed there.
  /// </summary>
  private void InsertEntries(cup list,int start,int count){
    if(start < list.O()){
      for(int i = 0;i < count; ++i) {
        list.V(null,start);
      }
    }
  }
  /// <summary>
  /// Removes up to count entries at start and stops early when the list runs out.
  /// </summary>
  private void RemoveEntries(cup list,int start,int count){
    if(start < list.O()){
      for(int i = 0;i < count;++i){
        if(start < list.O()){
          list.T(start);
        }
        else{
          break;
        }
      }
    }
  }
/// <summary>
/// Row record: R is the height (-1 unset), n the custom flag, w the hidden flag, d the border, D
/// the style and l the outline level.
/// </summary>
public sealed class DA{
  public double R = -1;
  public bool n = false;
  public bool w = false;
  public Wct d = null;
  public CellFont D = null;
  public int l = 0;
  public DA(){
  }
}
/// <summary>
/// Column record: f is the width (-1 unset), u the custom flag, n the hidden flag, G the border, j
/// the style and dwy the outline level.
/// </summary>
public sealed class DH{
  public double f = -1;
  public bool u = false;
  public bool n = false;
  public Wct G = null;
  public CellFont j = null;
  public int dwy = 0;
  public DH(){
  }
}
}
/// <summary>
/// Reads and writes the sheet XML. Wt handles element starts and WP handles element ends with their
/// text, and cell state builds up between a c start and its end. Elements not handled directly are
/// captured as (name, XML) pairs in document order for replay and lookup.
/// </summary>
internal sealed class Dc: WcO{
  private WSI sheet = null;
  private WSt sharedStrings = null;
  /// <summary>
  /// -1 unless the current f element is shared and carries an si index.
  /// </summary>
  private int sharedFormulaIndex;
  private String cellValue = "";
  private WSG styles;
  private String blackAndWhite;
  private String cellComments;
  private String copies;
  private String draft;
  private String errors;
  private String firstPageNumber;
  private String fitToHeight;
  private String fitToWidth;
  private String horizontalDpi;
  private String orientation;
  private String pageOrder;
  private String paperHeight;
  private String paperSize;
  private String paperWidth;
  private String scale;
  private String useFirstPageNumber;
  private String usePrinterDefaults;
  private String verticalDpi;
  private bool showGridLines = true;
  /// <summary>
  /// Maps a shared formula's si index to its master formula so later cells with an empty f element
  /// can reuse it.
  /// </summary>
  private cut sharedFormulas = new cut();
  private String pageSetupRelId;
  /// <summary>
  /// dxc is the current zero-based row, C the previous row and h the current zero-based column.
  /// </summary>
  public int dxc = 0;
  public int C = 0;
  public int h = 0;
  private cup elements = new cup();
  /// <summary>
  /// 1 while inside an rPh element, so its t text is not appended to the cell value.
  /// </summary>
  private int phoneticState = 0;
  /// <summary>
  /// Drives column numbering for c elements without an r attribute: the first in a row gets column
  /// 0 and each later one the next column.
  /// </summary>
  private bool firstCellInRow = true;
  public Dc(WSI owner){
    sheet = owner;
    this.sharedStrings = sheet.q().lm();
    styles = sheet.q().ll();
    C(sheet.q().G());
  }
  /// <summary>
  /// Called when the owning sheet is cleared.
  /// </summary>
  public void O(){
    this.sharedStrings.C();
    styles.p();
    C(true);
  }
  protected internal override void Wt(String uri,String name,String qualifiedName,bool isEmpty){
    if(name.Equals("c")){
      cellValue = "";
      // A cell reference is converted to a zero-based column by WSd.h; without one the column
      // follows from the cell's position in the row.
      String reference = d("r");
      if(reference.Equals("")){
        if(firstCellInRow){
          this.h = 0;
          firstCellInRow = false;
        }
        else{
          ++this.h;
        }
      }
      else{
        this.h = WSd.h(reference);
      }
      // Column indexes outside 0 to 16383 fail with error 504.
      if(this.h < 0 || this.h > 16383){
        throw new WWf(504,"Invalid column index.");
      }
    }
    else if(name.Equals("pane")){
      // A frozen pane is stored as the single cell (ySplit, xSplit), with a missing split treated
      // as 0.
      if("frozen".Equals(d("state")) || "frozenSplit".Equals(d("state"))){
        int ySplit = (d("ySplit").Equals("")?0:int.Parse(d("ySplit")));
        int xSplit = (d("xSplit").Equals("")?0:int.Parse(d("xSplit")));
        sheet.frozenPane = new WcI(ySplit,xSplit,ySplit,xSplit);
      }
    }
    else if(name.Equals("col")){
      String style = d("style");
      String width = d("width");
      if(width.Equals("")){
        width = ("" + sheet.defaultColumnWidth);
      }
      bool customWidth = (d("customWidth").Equals("1")?true:false);
      bool hidden = (d("hidden").Equals("1")?true:false);
      // min and max are one-based and inclusive. Example: min=2, max=4 covers zero-based columns 1
      // to 3, a count of 3. Values outside 1 to 16384, or max below min, fail with error 504.
      int max = int.Parse(d("max"));
      int min = int.Parse(d("min"));
      if(min < 1 || max < min || max > 16384){
        throw new WWf(504,"Invalid column index.");
      }
      if(!style.Equals("")){
        Wcf format = styles.U(int.Parse(style));
        for(int col = min - 1;col < max;++col){
          sheet.b(col,format);
        }
      }
      // A width is recorded only for custom or hidden columns; a missing width uses the sheet
      // default.
      if(customWidth || hidden){
        double[] number = new double[1];
        if(WSd.O(width,number)){
          sheet.C(min - 1,max - min + 1,number[0],customWidth,hidden);
        }
      }
    }
    else if(name.Equals("row")){
      firstCellInRow = true;
      // C keeps the previous row; a row without r follows it, otherwise r is converted to
      // zero-based. Indexes outside 0 to 1048575 fail with error 503.
      C = dxc;
      String rowRef = d("r");
      if(rowRef.Equals("")){
        dxc = C + 1;
      }
      else{
        dxc = int.Parse(d("r")) - 1;
      }
      if(dxc < 0 || dxc > 1048575){
        throw new WWf(503,"Invalid row index.");
      }
      String height = d("ht");
      if(height.Equals("")){
        height = ("" + sheet.defaultRowHeight);
      }
      String styleIndex = d("s");
      bool hidden = (d("hidden").Equals("1")?true:false);
      bool customHeight = (d("customHeight").Equals("1")?true:false);
      String customFormat = d("customFormat");
      // A height is recorded only for custom-height or hidden rows, and the call ensures a column
      // 0 type entry so the row is written back.
      if(customHeight || hidden){
        double[] number = new double[1];
        if(WSd.O(height,number)){
          sheet.G(dxc,1,number[0],customHeight,hidden);
        }
      }
      // The row style is applied only when customFormat is "1".
      if(customFormat.Equals("1") && !styleIndex.Equals("")){
        Wcf format = styles.U(int.Parse(styleIndex));
        sheet.l(dxc,format);
      }
    }
    else if(name.Equals("sheetFormatPr")){
      this.Y();
      String rowHeight = d("defaultRowHeight");
      if(!rowHeight.Equals("")){
        double[] number = new double[1];
        if(WSd.O(rowHeight,number)){
          sheet.defaultRowHeight = number[0];
        }
      }
      String colWidth = d("defaultColWidth");
      if(!colWidth.Equals("")){
        double[] number = new double[1];
        if(WSd.O(colWidth,number)){
          sheet.defaultColumnWidth = number[0];
        }
      }
    }
    else if(name.Equals("mergeCell")){
      WcI range = new WcI(0,0);
      WcI.G(d("ref"),range);
      // Classifies the merged range by its span: all rows and all columns gives dta 3, all columns
      // gives 2 and all rows gives 1. Other ranges keep the value they were parsed with.
      if(0==range.J&&16383==range.t&&1048575==range.L&&0==range.H){
        range.dta=3;
      }
      else if(0==range.J&&16383==range.t){
        range.dta=2;
      }
      else if(1048575==range.L&&0==range.H){
        range.dta=1;
      }
      sheet.mergedRanges.w(range);
    }
    else if(name.Equals("f")){
      String formulaType = d("t");
      String sharedIndex = d("si");
      sharedFormulaIndex = -1;
      if(formulaType.Equals("shared") && sharedIndex.Length > 0){
        sharedFormulaIndex = int.Parse(sharedIndex);
      }
    }
    else if(name.Equals("sheetView")){
      if(d("showGridLines").Equals("0")){
        showGridLines = false;
      }
    }
    else if(name.Equals("worksheet")){
      // The root is captured with q(), and sheetData with empty XML, because U substitutes freshly
      // built sheet data at its position.
      elements.Add(((Object) new SheetElement(name,q())));
    }
    else if(name.Equals("sheetData")){
      elements.Add(((Object) new SheetElement(name,"")));
    }
    else if(name.Equals("rPh")){
      phoneticState = 1;
    }
    else if(!name.Equals("autoFilter")&&!name.Equals("cellWatches")&&!name.Equals("colBreaks")&&!name.Equals("cols")&&!name.Equals("conditionalFormatting")&&!name.Equals("controls")&&!name.Equals("customProperties")&&!name.Equals("customSheetViews")&&!name.Equals("dataConsolidate")&&!name.Equals("dataValidations")&&!name.Equals("drawing")&&!name.Equals("drawingHF")&&!name.Equals("headerFooter")&&!name.Equals("hyperlinks")&&!name.Equals("ignoredErrors")&&!name.Equals("legacyDrawing")&&!name.Equals("legacyDrawingHF")&&!name.Equals("mergeCells")&&!name.Equals("oleObjects")&&!name.Equals("pageMargins")&&!name.Equals("pageSetup")&&!name.Equals("phoneticPr")&&!name.Equals("picture")&&!name.Equals("printOptions")&&!name.Equals("protectedRanges")&&!name.Equals("rowBreaks")&&!name.Equals("scenarios")&&!name.Equals("sheetCalcPr")&&!name.Equals("sheetPr")&&!name.Equals("sheetProtection")&&!name.Equals("sheetViews")&&!name.Equals("sortState")&&!name.Equals("tableParts")&&!name.Equals("webPublishItems")){
      this.Y();
    }
  }
  protected internal override void WP(String uri,String name,String qualifiedName,bool isEmpty){
    if(name.Equals("v")){
      cellValue = this.R();
    }
    else if(name.Equals("f")){
      // A non-empty formula is stored for the current cell. A shared master (non-empty text) is
      // also recorded under its si, and any exception while doing so is swallowed. A follower
      // (empty text) gets the master's formula when one is known.
      String formula = WSd.Ph(this.R());
      if(formula.Length > 0){
        sheet.formulas.T(sheet.sheetIndex,dxc,this.h,formula);
      }
      if(sharedFormulaIndex > -1){
        if(formula.Length > 0){
          try{
            WWu shared = sheet.formulas.C(sheet.sheetIndex,dxc,this.h);
            sharedFormulas.E(((Object) sharedFormulaIndex),shared);
          }
          catch(Exception){
          }
        }
        else{
          WWu shared = (WWu) sharedFormulas.U(((Object) sharedFormulaIndex));
          if(null != shared){
            sheet.formulas.f(sheet.sheetIndex,dxc,this.h,shared);
          }
        }
      }
    }
    else if(name.Equals("c")){
      // Commits the cell. For type 0 the value is a shared string index and becomes a WXJ. j sets
      // the type before Y so that Y uses the parsed code rather than inheriting one, and the style
      // is attached last through i.
      phoneticState = 0;
      String styleIndex = this.R("s");
      String typeName = this.R("t");
      WXJ richText = null;
      int type = WSd.b(typeName);
      if(type == 0 && !pO.YF(cellValue)){
        richText = this.sharedStrings.R(int.Parse(cellValue));
      }
      sheet.j(dxc,this.h,type);
      if(null != richText){
        sheet.Y(dxc,this.h,richText);
      }
      else if(!cellValue.Equals("")){
        if(type != 0){
          // Text for non-zero types is passed through WSd.Ph before storing.
          cellValue = WSd.Ph(cellValue);
        }
        sheet.Y(dxc,this.h,((Object) cellValue));
      }
      if(!styleIndex.Equals("")){
        Wcf format = styles.U(int.Parse(styleIndex));
        sheet.i(dxc,this.h,format);
      }
    }
    else if(name.Equals("rPh")){
      phoneticState = 0;
    }
    else if(name.Equals("t")){
      // Concatenates the text of each t run, skipping phonetic runs, so inline and rich strings
      // arrive as one value.
      if(1 != phoneticState){
        cellValue += this.R();
      }
    }
    else if(!name.Equals("autoFilter")&&!name.Equals("dimension")&&!name.Equals("cellWatches")&&!name.Equals("colBreaks")&&!name.Equals("cols")&&!name.Equals("conditionalFormatting")&&!name.Equals("controls")&&!name.Equals("customProperties")&&!name.Equals("customSheetViews")&&!name.Equals("dataConsolidate")&&!name.Equals("dataValidations")&&!name.Equals("drawing")&&!name.Equals("drawingHF")&&!name.Equals("headerFooter")&&!name.Equals("hyperlinks")&&!name.Equals("ignoredErrors")&&!name.Equals("legacyDrawing")&&!name.Equals("legacyDrawingHF")&&!name.Equals("mergeCells")&&!name.Equals("oleObjects")&&!name.Equals("pageMargins")&&!name.Equals("pageSetup")&&!name.Equals("phoneticPr")&&!name.Equals("picture")&&!name.Equals("printOptions")&&!name.Equals("protectedRanges")&&!name.Equals("rowBreaks")&&!name.Equals("scenarios")&&!name.Equals("sheetCalcPr")&&!name.Equals("sheetFormatPr")&&!name.Equals("sheetPr")&&!name.Equals("sheetProtection")&&!name.Equals("sheetViews")&&!name.Equals("sortState")&&!name.Equals("tableParts")&&!name.Equals("webPublishItems")){
      // Every unlisted element is captured; pageSetup's attributes are also kept separately so w()
      // can rebuild it with the r:id assigned by z.
      elements.Add(((Object) new SheetElement(name,q())));
      if(name.Equals("pageSetup")){
        blackAndWhite = this.R("blackAndWhite");
        cellComments = this.R("cellComments");
        copies = this.R("copies");
        draft = this.R("draft");
        errors = this.R("errors");
        firstPageNumber = this.R("firstPageNumber");
        fitToHeight = this.R("fitToHeight");
        fitToWidth = this.R("fitToWidth");
        horizontalDpi = this.R("horizontalDpi");
        orientation = this.R("orientation");
        pageOrder = this.R("pageOrder");
        paperHeight = this.R("paperHeight");
        paperSize = this.R("paperSize");
        paperWidth = this.R("paperWidth");
        scale = this.R("scale");
        useFirstPageNumber = this.R("useFirstPageNumber");
        usePrinterDefaults = this.R("usePrinterDefaults");
        verticalDpi = this.R("verticalDpi");
      }
    }
  }
  public void U(ckS output,bool keepLayout){
    String[] dimension = new String[1];
    dimension[0] = "";
    // Built first because it also computes the dimension reference used below.
    String sheetData = BuildSheetData(dimension);
    String dimensionXml = "  <dimension ref=\"" + dimension[0] + "\" />";
    String mergeCells = this.BuildMergeCells();
    output.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
    // With keepLayout and captured elements, the parsed order is replayed, with regenerated
    // sheetData, dimension and mergeCells substituted; otherwise a fixed element order is written
    // from captured parts and defaults.
    if(keepLayout&&elements.O()>0){
      for(int i = 0;i < elements.O();++i){
        SheetElement element = (SheetElement) elements.C(i);
        String elementName = element.GetName();
        if(elementName.Equals("sheetData")){
          output.Mg(sheetData);
        }
        else if(elementName.Equals("dimension")){
          output.Mg(dimensionXml);
        }
        else if(elementName.Equals("mergeCells")){
          output.Mg(mergeCells);
        }
        else{
          output.Mg(element.GetXml());
        }
      }
    }
    else{
      output.Mg("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
      output.Mg(this.Y("sheetPr"));
      output.Mg(dimensionXml);
      WriteSheetViews(output);
      WriteSheetFormat(output);
      output.Mg(BuildColumns());
      output.Mg(sheetData);
      output.Mg(this.Y("sheetProtection"));
      output.Mg(mergeCells);
      output.Mg(this.Y("printOptions"));
      // dataValidations is written only when the sheet keeps data validations.
      if(sheet.f()){
        output.Mg(this.Y("dataValidations"));
      }
      String pageMargins = this.Y("pageMargins");
      // Default margins are written when none were captured.
      if(pO.YF(pageMargins)){
        output.Mg("  <pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\" />");
      }
      else{
        output.Mg(pageMargins);
      }
      output.Mg(w());
      output.Mg(this.Y("headerFooter"));
      // The r:id values come from z, so z must have run for this sheet first.
      if(sheet.TP()){
        output.Mg(WSd.A("<drawing r:id=\"{0}\"/>", new String[]{sheet.C()}));
      }
      if(sheet.Tu()>0){
        output.Mg(WSd.A("<legacyDrawing r:id=\"{0}\"/>", new String[]{sheet.b()}));
      }
      int tableCount = sheet.Ts();
      if(tableCount > 0){
        output.Mg("<tableParts count=\"").Mg(((Object) tableCount)).Mg("\">");
        for(int i = 0;i < tableCount;++i){
          output.Mg("<tablePart r:id=\"").Mg(sheet.tables.h(i)).Mg("\"/>");
        }
        output.Mg("</tableParts>");
      }
    }
    output.Mg("</worksheet>");
  }
  /// <summary>
  /// Copies the page setup attributes and the gridline flag, and appends this reader's captured
  /// elements to target's list.
  /// </summary>
  public void j(WSI.Dc target){
    target.showGridLines = this.showGridLines;
    target.blackAndWhite = this.blackAndWhite;
    target.cellComments = this.cellComments;
    target.copies = this.copies;
    target.draft = this.draft;
    target.errors = this.errors;
    target.firstPageNumber = this.firstPageNumber;
    target.fitToHeight = this.fitToHeight;
    target.fitToWidth = this.fitToWidth;
    target.horizontalDpi = this.horizontalDpi;
    target.orientation = this.orientation;
    target.pageOrder = this.pageOrder;
    target.paperHeight = this.paperHeight;
    target.paperSize = this.paperSize;
    target.paperWidth = this.paperWidth;
    target.scale = this.scale;
    target.useFirstPageNumber = this.useFirstPageNumber;
    target.usePrinterDefaults = this.usePrinterDefaults;
    target.verticalDpi = this.verticalDpi;
    for(int i = 0;i < elements.O();++i){
      target.elements.Add(elements.C(i));
    }
  }
  public void w(String relId){
    pageSetupRelId = relId;
  }
  /// <summary>
  /// Writes the sheetData XML by walking type codes, opening a row element whenever the row index
  /// changes, so the walk must yield each row's cells together. dimension[0] receives the range
  /// spanning every typed cell, including cells that are skipped because they have nothing to
  /// write.
  /// </summary>
  private String BuildSheetData(String[] dimension){
    ckS xml = new ckS();
    xml.Mg("  <sheetData>");
    object[] type = new object[1];
    int[] row = new int[1];
    int[] col = new int[1];
    int lastRow = -1;
    int minRow = Int32.MaxValue;
    int maxRow = -1;
    int minCol = Int32.MaxValue;
    int maxCol = -1;
    cup columnNames = new cup();
    WSl formulaStore = sheet.formulas;
    sheet.cellTypes.S();
    String rowName = null;
    while(sheet.cellTypes.Hy(row,col,type)){
      // Column names are built once, on the first cell, for every column below the column bound.
      if(0 == columnNames.O()){
        for(int i = 0;i < sheet.d();++i){
          columnNames.w(i,WSd.E(i));
        }
      }
      if(row[0] != lastRow){
        rowName = "" + (row[0] + 1);
        if(lastRow >= 0){
          xml.Mg("</row>");
        }
        xml.Mg("<row r=\"").Mg(rowName).Mg("\"");
        Wcf rowFormat = sheet.rowColumnInfo.T(row[0]);
        double height = sheet.rowColumnInfo.j(row[0]);
        bool hidden = false;
        Dw.DA info = sheet.rowColumnInfo.R(row[0]);
        if(null != info){
          height = info.R;
          hidden = info.w;
        }
        if(null != rowFormat){
          xml.Mg(WSd.A(" s=\"{0}\"  customFormat=\"1\"", new String[]{WSd.A(styles.b(rowFormat))}));
        }
        // The -1 height marker means no ht attribute.
        if(0 != (height + 1)){
          xml.Mg(WSd.A(" ht=\"{0}\"  customHeight=\"1\"", new String[]{WSd.C(height)}));
        }
        if(hidden){
          xml.Mg(" hidden=\"1\"");
        }
        xml.Mg(">");
        lastRow = row[0];
      }
      String value = ((String) sheet.values.@or(row[0],col[0]));
      Wcf format = null;
      // A cell without a value contributes only its own formatting, which may be null, so it is
      // skipped unless it has one or a formula. A cell with a value gets its fully resolved style
      // and border.
      if(pO.YF(value)){
        format = sheet.n(row[0],col[0]);
      }
      else{
        format = new Wcf(sheet.ResolveStyle(row[0],col[0]),sheet.ResolveBorder(row[0],col[0]));
      }
      String formula = formulaStore.m(sheet.sheetIndex,row[0],col[0]);
      if(null != value || null != format || null != formula){
        xml.Mg("<c r=\"");
        xml.Mg(columnNames.C(col[0]));
        xml.Mg(rowName);
        xml.Mg("\"");
        if(null != format){
          int styleIndex = styles.b(format);
          // Style index 0 is the default and is not written.
          if(styleIndex > 0){
            xml.Mg(" s=\"").Mg(((Object) styleIndex)).Mg("\"");
          }
        }
        if(null != value || null != formula){
          int cellType = ((int) type[0]);
          // Type 1 cells are written without a t attribute; every other code is named by WSd.q.
          if(1 != cellType){
            xml.Mg(" t=\"").Mg(WSd.q(cellType)).Mg("\">");
          }
          else{
            xml.Mg(">");
          }
          if(null != formula){
            xml.Mg(" <f>").Mg(WSd.PD(formula)).Mg("</f>");
            // A formula with no cached value gets an empty v element.
            if(null == value){
              xml.Mg("<v/>");
            }
          }
          if(null != value){
            String text = null;
            // Type 0 values are written as their index in the shared string table.
            if(0 == cellType){
              text = ("" + this.sharedStrings.j(value));
            }
            else{
              text = value;
            }
            // Type 5 is written as an inline string, and its value is not passed through WSd.PD.
            if(5 != cellType){
              xml.Mg("<v>").Mg(WSd.PD(text)).Mg("</v>");
            }
            else{
              xml.Mg("<is><t>").Mg(value).Mg("</t></is>");
            }
          }
          xml.Mg("</c>");
        }
        else{
          xml.Mg("/>");
        }
      }
      if(row[0] < minRow){
        minRow = row[0];
      }
      if(row[0] > maxRow){
        maxRow = row[0];
      }
      if(col[0] < minCol){
        minCol = col[0];
      }
      if(col[0] > maxCol){
        maxCol = col[0];
      }
    }
    if(lastRow >= 0){
      xml.Mg("</row>");
    }
    // "A1" is used when no cell had a type entry.
    if(maxRow < 0 || maxCol < 0){
      dimension[0] = "A1";
    }
    else{
      dimension[0] = WSd.l(minRow,minCol,maxRow,maxCol);
    }
    xml.Mg("  </sheetData>");
    return xml.ToString();
  }
  /// <summary>
  /// Writes cols runs by grouping consecutive column records with identical attribute text. A run
  /// is flushed when the text changes, and the last run is flushed after the walk. Example: columns
  /// 0 and 1 with width 10 and column 2 with width 20 give min 1 max 2, then min 3 max 3. An empty
  /// result gives "" rather than an empty cols element.
  /// </summary>
  private String BuildColumns(){
    ckS xml = new ckS();
    String attributes = "";
    int start = 0;
    String previous = "";
    int[] col = new int[1];
    Dw.DH[] info = new Dw.DH[1];
    Dw columns = sheet.rowColumnInfo;
    columns.ui(0);
    while(columns.n(col,((object[]) info),1)){
      Wcf format = null;
      if(null != info[0].G || null != info[0].j){
        format = new Wcf(info[0].j,info[0].G);
      }
      String widthAttr = "";
      String styleAttr = "";
      String hiddenAttr = "";
      String customAttr = "";
      if(null != format){
        int styleIndex = styles.b(format);
        if(styleIndex != 0){
          styleAttr = " style=\"" + styleIndex + "\"";
        }
      }
      double width = info[0].f;
      // The -1 width marker writes the sheet default without customWidth.
      if(0 == (width + 1)){
        width = sheet.defaultColumnWidth;
      }
      else{
        customAttr = " customWidth=\"1\" ";
      }
      if(info[0].n){
        hiddenAttr = " hidden=\"1\"";
      }
      widthAttr = " width=\"" + WSd.C(width) + "\"";
      attributes = widthAttr + styleAttr + hiddenAttr + customAttr;
      if(!attributes.Equals(previous)&&!previous.Equals("")){
        xml.Mg(WSd.A("<col min=\"{0}\" max=\"{1}\""+previous+" />", new String[]{WSd.A(start), WSd.A(col[0])}));
        start = col[0] + 1;
        previous = attributes;
      }
      else if(!attributes.Equals(previous)){
        start = col[0] + 1;
        previous = attributes;
      }
    }
    if(!previous.Equals("")){
      xml.Mg(WSd.A("<col min=\"{0}\" max=\"{1}\""+previous+" />", new String[]{WSd.A(start), WSd.A((col[0]+1))}));
    }
    String result;
    if(!xml.ToString().Equals("")){
      result = "<cols>" + xml.ToString() + "</cols>";
    }
    else{
      result = "";
    }
    return result;
  }
  /// <summary>
  /// Returns "" when there are no merged ranges, so no empty mergeCells element appears.
  /// </summary>
  private String BuildMergeCells(){
    ckS xml = new ckS();
    int count = sheet.mergedRanges.K();
    if(count > 0){
      xml.Mg("<mergeCells count=\"" + count + "\">");
      for(int i = 0;i < count;++i){
        xml.Mg("<mergeCell ref=\"" + sheet.mergedRanges.x(i).O() + "\" />");
      }
      xml.Mg("</mergeCells>");
    }
    return xml.ToString();
  }
  /// <summary>
  /// Rebuilds pageSetup only when one was captured, writing the stored attributes in a fixed order
  /// plus the r:id from z, and skipping each attribute pO.YF reports for.
  /// </summary>
  public String w(){
    ckS xml = new ckS();
    String pageSetup = this.Y("pageSetup");
    if(pageSetup.Length > 0){
      xml.Mg("<pageSetup");
      if(!pO.YF(blackAndWhite)){
        xml.Mg(WSd.A(" blackAndWhite=\"{0}\"", new String[]{blackAndWhite}));
      }
      if(!pO.YF(cellComments)){
        xml.Mg(WSd.A(" cellComments=\"{0}\"", new String[]{cellComments}));
      }
      if(!pO.YF(copies)){
        xml.Mg(WSd.A(" copies=\"{0}\"", new String[]{copies}));
      }
      if(!pO.YF(draft)){
        xml.Mg(WSd.A(" draft=\"{0}\"", new String[]{draft}));
      }
      if(!pO.YF(errors)){
        xml.Mg(WSd.A(" errors=\"{0}\"", new String[]{errors}));
      }
      if(!pO.YF(firstPageNumber)){
        xml.Mg(WSd.A(" firstPageNumber=\"{0}\"", new String[]{firstPageNumber}));
      }
      if(!pO.YF(fitToHeight)){
        xml.Mg(WSd.A(" fitToHeight=\"{0}\"", new String[]{fitToHeight}));
      }
      if(!pO.YF(fitToWidth)){
        xml.Mg(WSd.A(" fitToWidth=\"{0}\"", new String[]{fitToWidth}));
      }
      if(!pO.YF(horizontalDpi)){
        xml.Mg(WSd.A(" horizontalDpi=\"{0}\"", new String[]{horizontalDpi}));
      }
      if(!pO.YF(pageSetupRelId)){
        xml.Mg(WSd.A(" r:id=\"{0}\"", new String[]{pageSetupRelId}));
      }
      if(!pO.YF(orientation)){
        xml.Mg(WSd.A(" orientation=\"{0}\"", new String[]{orientation}));
      }
      if(!pO.YF(pageOrder)){
        xml.Mg(WSd.A(" pageOrder=\"{0}\"", new String[]{pageOrder}));
      }
      if(!pO.YF(paperHeight)){
        xml.Mg(WSd.A(" paperHeight=\"{0}\"", new String[]{paperHeight}));
      }
      if(!pO.YF(paperSize)){
        xml.Mg(WSd.A(" paperSize=\"{0}\"", new String[]{paperSize}));
      }
      if(!pO.YF(paperWidth)){
        xml.Mg(WSd.A(" paperWidth=\"{0}\"", new String[]{paperWidth}));
      }
      if(!pO.YF(scale)){
        xml.Mg(WSd.A(" scale=\"{0}\"", new String[]{scale}));
      }
      if(!pO.YF(useFirstPageNumber)){
        xml.Mg(WSd.A(" useFirstPageNumber=\"{0}\"", new String[]{useFirstPageNumber}));
      }
      if(!pO.YF(usePrinterDefaults)){
        xml.Mg(WSd.A(" usePrinterDefaults=\"{0}\"", new String[]{usePrinterDefaults}));
      }
      if(!pO.YF(verticalDpi)){
        xml.Mg(WSd.A(" verticalDpi=\"{0}\"", new String[]{verticalDpi}));
      }
      xml.Mg("/>");
    }
    String result = xml.ToString();
    return result;
  }
  /// <summary>
  /// The pane is written unless frozenPane.E() holds; xSplit and ySplit appear only when positive,
  /// and the pane's own cell is used as topLeftCell.
  /// </summary>
  private void WriteSheetViews(ckS output){
    output.Mg("  <sheetViews>");
    output.Mg("<sheetView");
    if(!showGridLines){
      output.Mg(" showGridLines=\"0\"");
    }
    output.Mg(" workbookViewId=\"0\">");
    String xSplit = "";
    String ySplit = "";
    if(sheet.frozenPane.J > 0){
      xSplit = WSd.A(" xSplit=\"{0}\"", new String[]{WSd.A(sheet.frozenPane.J)});
    }
    if(sheet.frozenPane.H > 0){
      ySplit = WSd.A(" ySplit=\"{0}\"", new String[]{WSd.A(sheet.frozenPane.H)});
    }
    if(!sheet.frozenPane.E()){
      output.Mg(WSd.A("<pane " + xSplit + ySplit + " topLeftCell=\"{0}\" state=\"frozen\"/>",new String[]{sheet.frozenPane.O()}));
    }
    output.Mg("</sheetView>");
    output.Mg("  </sheetViews>");
  }
  private void WriteSheetFormat(ckS output){
    output.Mg("  <sheetFormatPr ");
    output.Mg(" defaultColWidth=\"" + WSd.C(sheet.defaultColumnWidth) + "\"");
    output.Mg(" defaultRowHeight=\"" + WSd.C(sheet.defaultRowHeight) + "\"");
    output.Mg("/>");
  }
  /// <summary>
  /// First captured element with that name, or "" when none was captured.
  /// </summary>
  public String Y(String elementName){
    for(int i = 0;i < elements.O();++i){
      SheetElement element = (SheetElement) elements.C(i);
      if(element.GetName().Equals(elementName)){
        return element.GetXml();
      }
    }
    return "";
  }
/// <summary>
/// Name and raw XML of one captured element.
/// </summary>
private sealed class SheetElement{
  private String name;
  private String xml;
  public SheetElement(String elementName,String elementXml){
    name = elementName;
    xml = elementXml;
  }
  public String GetXml(){
    return xml;
  }
  public String GetName(){
    return name;
  }
}
}
}
}
