/*
 * Derives a column schema from an XML source. Execute configures a result writer from the repeat
 * elements and path options, and FetchAndParse feeds parsed rows to ProcessRows. ProcessRows takes
 * the column names from the first row, passes each column's first value to typeMapper and notes
 * columns that held more than one value. Scanning stops after RowScanDepth rows. WriteSchema then
 * writes one schema row per column, with a column name, a type, an optional size field and an
 * xPath.
 */
using System;

namespace XmlDataProvider {
internal class SchemaColumnsOperation  : UriDataFetcher, ICommand, IRowConsumer {
public string GetDescription(){
  string description= @"";
  return description;
}
public void Execute(IExecutionContext context){
  string scheme= StringHelper.bt(context.Ys("TypeDetectionScheme"), "rowscan");
  // Any scheme other than rowscan makes ProcessRows force every column to string.
  this.useRowScan= StringHelper.bo(scheme, "rowscan");
  this.rowScanDepth= StringHelper.bE(context.Ys("RowScanDepth"), 100);
  int pageSize= StringHelper.bE(context.Ys("PageSize"), 1000);
  // The page size never exceeds the scan depth; with the defaults, pages hold 100 rows instead of
  // 1000.
  if (rowScanDepth < pageSize) {
    pageSize= rowScanDepth;
  }
  // Only the first character of the delimiter is kept, so "||" behaves like "|".
  this.pathDelimiter= StringHelper.bt(context.Ys("pathdelimiter"), "|").Substring(0, 1);
  this.TextFormat= StringHelper.bt(context.Ys("decoding"), "NONE").ToUpper();
  // ParseEnabled is false only when one of the HTML or XML checks succeeds.
  if (!PathComparer.q(this.TextFormat, "HTML") && !PathComparer.q(this.TextFormat, "XML")) {
    this.ParseEnabled= true;
  } else {
    this.ParseEnabled= false;
  }

  this.ResultWriter= new IResultWriter(context);
  this.ResultWriter.lO(this);
  this.ResultWriter.lH(pageSize);
  this.ResultWriter.j(true);
  this.ResultWriter.u(false);
  this.ResultWriter.lP(false);
  this.ResultWriter.E(true);
  this.ResultWriter.lu(this.pathDelimiter[0]);
  this.ResultWriter.H(true);

  SeenSet elementMap= new SeenSet();
  if (!(StringHelper.LJ(context.Ys("resultcodexpath")))) {
    elementMap.G(context.Ys("resultcodexpath"), "resultcodexpath");
  }

  if (!(StringHelper.LJ(context.Ys("resultsuccesscode")))) {
    elementMap.G(context.Ys("resultsuccesscode"), "resultsuccesscode");
  }

  if (!(StringHelper.LJ(context.Ys("")))) {
    elementMap.G(context.Ys(""), "errormsgxpath");
  }

  ItemList2<string> repeatElements= new ItemList2<string>();
  for (int i= 0;(i < context.Cg().YC("repeatelement"));i += 1) {
    repeatElements.Add(context.Jb("repeatelement", i));
  }
  this.ResultWriter.R(StringHelper.bL(context.Ys("indexparentnodes"), true));

  ItemList2<string> subRepeatElements= new ItemList2<string>();
  for (int i= 0;(i < context.Cg().YC("subrepeatelement"));i += 1) {
    subRepeatElements.Add(context.Jb("subrepeatelement", i));
  }
  this.ResultWriter.d(subRepeatElements);
  // The writer is fully configured before FetchAndParse starts delivering rows.
  this.ResultWriter.w(elementMap, repeatElements, StringHelper.bL(context.Ys("getallrepeatelementtags"), true));
  this.FetchAndParse(context);
  // An error stored while fetching is rethrown here, before any schema row is written.
  if (PendingError != null) {
    throw PendingError;
  }

  CountingMap<string, ObservableList<string>> results= this.ResultWriter.S();
  // When a result code was captured, its first value must equal resultsuccesscode, ignoring case.
  // Without a result code, any captured error message makes the operation throw.
  if (results.ContainsKey("resultcodexpath")) {
    if (!(results.T("resultcodexpath").P(0).ToLower().Equals(context.Ys("resultsuccesscode").ToLower()))) {
      throw new ProviderException("XMLGetOps", results.T("").P(0));
    }
  } else {
    if (results.ContainsKey("errormsgxpath")) {
      throw new ProviderException("XMLGetOps", results.T("").P(0));
    }
  }

  this.WriteSchema(context);
}
public void Cleanup(IExecutionContext context){
}
/// <summary>
/// rowsSeen carries across batches, so with RowScanDepth 100 the 101st row overall calls Abort and
/// stops scanning; a depth of 0 or less means no limit.
/// </summary>
public void ProcessRows(ItemList2<IRequestParameters> rows){
  SequenceCursor<IRequestParameters> cursor= rows.Up();
  try {
    while (cursor.MoveNext()) {
      IRequestParameters row= cursor.Current;
      this.rowsSeen= (this.rowsSeen + 1);
      if ((rowScanDepth > 0) && (this.rowsSeen > rowScanDepth)) {
        this.Abort();
        return ;
      }
      // Column names come from the first row only: each name is placed at its ordinal, and later
      // rows are read by those same ordinals.
      if (this.columnNames == null) {
        this.columnNames= new string[((SeenSet)(object)row.Cb()).T()];
        KeyEnumerator keys= StringHelper.VQ((SeenSet)(object)row.Cb());
        while (keys.Zp()) {
          string name= (string)keys.ZQ();
          int ordinal= (int)((SeenSet)(object)row.Cb()).H(name);
          this.columnNames[ordinal]= name;
        }
      }
      for (int index= 0;(index < this.columnNames.Length);index += 1) {
        // A column holding more than one value in a row is recorded with its ordinal the first
        // time and forced to string, which later marks its xPath as delimited.
        if (row.YC(index) > 1) {
          if (!(this.columnOrdinals.ContainsKey(this.columnNames[index]))) {
            this.columnOrdinals.rD(this.columnNames[index], index);
          }
          typeMapper.u(this.columnNames[index], "string");
        }
        // Only the first value of each column is passed on. Outside row-scan mode the type is
        // reset to string straight after.
        typeMapper.L(this.columnNames[index], row.sN(index, 0));
        if (!(this.useRowScan)) {
          typeMapper.u(this.columnNames[index], "string");
        }
      }
    }
  } finally {
    if ((cursor != null)) {
      ((IDisposable)cursor).Dispose();
    }
  }
}
private void WriteSchema(IExecutionContext context){
  // When no row arrived, columnNames is still null and no schema rows are written.
  if (this.columnNames != null) {
    // Columns are sorted unless sorttablecolumns turns this off, and sorttablecolumnsordinal is
    // passed on to the sort.
    if (StringHelper.bL(context.Ys("sorttablecolumns"), true)) {
      bool byOrdinal= StringHelper.bL(context.Ys("sorttablecolumnsordinal"), false);
      this.columnNames= StringHelper.gP(this.columnNames, byOrdinal);
    }
    for (int index= 0;(index < this.columnNames.Length);index += 1) {
      context.Co().CD("*");

      context.Jf("ColumnName", ToColumnName(this.columnNames[index]));
      context.Jf("TableName", context.Ys("TableName"));
      context.Jf("IsKey", "false");

      string dataType= typeMapper.L(this.columnNames[index]);
      string sizeAttribute= "NumericPrecision";

      // currency is reported as decimal. decimal, boolean, date and datetime get no size field,
      // string gets ColumnSize and every other type gets NumericPrecision.
      if (dataType.Equals("currency")) {
        dataType= "decimal";
      }
      if (dataType.Equals("decimal")) {
        sizeAttribute= null;
      }

      context.Jf("DataTypeName", dataType);

      if (dataType.Equals("string")) {
        sizeAttribute= "ColumnSize";
      } else {
        if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime")) {
          sizeAttribute= null;
        }
      }

      if (sizeAttribute != null) {
        context.Jf(sizeAttribute, typeMapper.I(this.columnNames[index]) + "");
      }
      context.Jf("Required", "false");
      context.Jf("IsReadOnly", "false");
      context.Jf("Description", "This is a generated column, no description is available.");
      context.Jf("other:xPath", this.ToXPath(this.columnNames[index]));

      if (this.columnOrdinals.ContainsKey(this.columnNames[index])) {
        context.Jf("other:valueFormat", "delimited");
      }
      context.Jf("@isschema", "true");
      context.CJ();
    }
  }
}
private string ToColumnName(string path){
  if (path.StartsWith(this.pathDelimiter)) {
    path= PathComparer.P(path, this.pathDelimiter.Length);
  }
  path= StringHelper.lR(path, this.pathDelimiter, "_");
  string columnName= StringHelper.Lo(path);
  return columnName;
}
/// <summary>
/// Uses the same leading-delimiter check as ToColumnName but passes "/" instead of "_", so the
/// column name and the xPath come from one path.
/// </summary>
private string ToXPath(string path){
  if (path.StartsWith(this.pathDelimiter)) {
    path= PathComparer.P(path, this.pathDelimiter.Length);
  }
  string xpath= StringHelper.lR(path, this.pathDelimiter, "/");
  return xpath;
}
internal string pathDelimiter= "|";
internal bool useRowScan= true;
/// <summary>
/// Set from RowScanDepth in Execute, with 100 as the default; zero or below turns off the limit in
/// ProcessRows.
/// </summary>
internal int rowScanDepth= 0;
internal ColumnTypeMap typeMapper= new ColumnTypeMap(DefaultTypeMappings.V());
/// <summary>
/// Names of columns that held several values in one row, each with the ordinal where this was first
/// seen.
/// </summary>
internal CountingMap<string, int> columnOrdinals= new CountingMap<string, int>();
internal int rowsSeen= 0;
/// <summary>
/// Stays null until the first row arrives.
/// </summary>
internal string[] columnNames= null;
}
}
