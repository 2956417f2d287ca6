/*
 * Fetches and parses XML into rows and pushes each row to the context with optional extras. When
 * parsedata is false, Execute only fetches. Otherwise it configures the result writer from paired
 * path and name inputs (element map, array map, aggregates, delimited values and split aggregates)
 * and from the repeat elements, then runs FetchAndParse. ProcessRows passes each row to the
 * output, adds response headers and aggregate values, and calls CJ once per row. After fetching, a
 * stored error is rethrown and then the result code is checked.
 */
using System;

namespace XmlDataProvider {
internal class XmlGetOperation2  : UriDataFetcher, ICommand, IRowConsumer {
internal IExecutionContext context;
internal SeenSet aggregateMap;
internal CountingMap<string, string> splitAggregates;
public string GetDescription(){
  string description= @"";
  return description;
}
public void Execute(IExecutionContext executionContext){
  this.context= executionContext;

  bool parseData= StringHelper.bL(executionContext.Ys("parsedata"), true);
  // With parsedata false, no writer is configured, so none of the mapping inputs are read.
  if (!parseData) {
    this.FetchAndParse(executionContext);
    return ;
  }
  this.pushRowsNext= StringHelper.bL(executionContext.Ys("pushrowsnext"), false);
  // Headers are pushed only when at least one pushresponseheader value is given.
  this.pushResponseHeaders= (executionContext.YJ("pushresponseheader") > 0);
  this.rowLimit= StringHelper.bE(executionContext.Ys("Limit"), 0);
  int pageSize= StringHelper.bE(executionContext.Ys("PageSize"), 1000);
  // A positive Limit below the page size shrinks the pages, so Limit 50 with PageSize 1000 reads
  // pages of 50; a Limit of 0 leaves the page size as it is.
  if ((this.rowLimit > 0) && (this.rowLimit < pageSize)) {
    pageSize= this.rowLimit;
  }
  this.TextFormat= StringHelper.bt(executionContext.Ys("decoding"), "NONE").ToUpper();
  // ParseEnabled depends on the NONE check alone.
  if (PathComparer.q(this.TextFormat, "NONE")) {
    this.ParseEnabled= true;
  } else {
    this.ParseEnabled= false;
  }

  this.ResultWriter= new IResultWriter(executionContext);
  this.ResultWriter.lO(this);
  this.ResultWriter.lH(pageSize);
  this.ResultWriter.j(StringHelper.bL(executionContext.Ys("usevectoritems"), false));
  this.ResultWriter.O(StringHelper.bt(executionContext.Ys("pushprefix"), ""));
  this.ResultWriter.P(StringHelper.bL(executionContext.Ys("outputprefix"), false));
  this.ResultWriter.lP(StringHelper.bL(executionContext.Ys("pushrepeatelementorder"), false));
  this.ResultWriter.lR(StringHelper.bL(executionContext.Ys("pushrowifmissingsubrepeat"), true));

  SeenSet elementMap= new SeenSet();
  // Path and name inputs are paired by index, so their counts must be equal; each pair below has
  // the same check.
  if (executionContext.YJ("elementmappath") != executionContext.YJ("elementmapname")) {
    throw new ProviderException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
  }
  for (int i= 0;(i < executionContext.Cg().YC("elementmappath"));i += 1) {
    elementMap.G(executionContext.Jb("elementmappath", i), executionContext.Jb("elementmapname", i));
  }

  SeenSet elementArrayMap= new SeenSet();
  if (executionContext.YJ("elementarraymappath") != executionContext.YJ("elementarraymapname")) {
    throw new ProviderException("XMLGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
  }
  for (int i= 0;(i < executionContext.YJ("elementarraymappath"));i += 1) {
    elementArrayMap.G(executionContext.Jb("elementarraymappath", i), executionContext.Jb("elementarraymapname", i));
  }
  this.ResultWriter.a(elementArrayMap);

  this.aggregateMap= new SeenSet();
  if (executionContext.YJ("aggregatepath") != executionContext.YJ("aggregatename")) {
    throw new ProviderException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
  }
  for (int i= 0;(i < executionContext.YJ("aggregatepath"));i += 1) {
    this.aggregateMap.G(executionContext.Jb("aggregatepath", i), executionContext.Jb("aggregatename", i));
  }
  this.ResultWriter.n(this.aggregateMap);
  this.ResultWriter.lj(StringHelper.bt(executionContext.Ys("aggregateformat"), IResultWriter.dpr));

  SeenSet delimitedMap= new SeenSet();
  if (executionContext.YJ("delimitedpath") != executionContext.YJ("delimitedname")) {
    throw new ProviderException("XMLGetOps", "You must specify a delimitedpath for each delimitedname, and vice versa.");
  }
  for (int i= 0;(i < executionContext.YJ("delimitedpath"));i += 1) {
    delimitedMap.G(executionContext.Jb("delimitedpath", i), executionContext.Jb("delimitedname", i));
  }
  this.ResultWriter.lV(delimitedMap);
  this.ResultWriter.lB(StringHelper.bt(executionContext.Ys("fielddelimiter"), ","));

  this.splitAggregates= new CountingMap<string, string>();
  if (executionContext.YJ("splitaggregatepath") != executionContext.YJ("splitaggregatename")) {
    throw new ProviderException("XMLGetOps", "You must specify a splitaggregatepath for each splitaggregatename, and vice versa.");
  }
  for (int i= 0;(i < executionContext.YJ("splitaggregatepath"));i += 1) {
    // Only the first name given for a split aggregate path is kept; later duplicates are ignored.
    if (!this.splitAggregates.ContainsKey(executionContext.Jb("splitaggregatepath", i))) {
      this.splitAggregates.rD(executionContext.Jb("splitaggregatepath", i), executionContext.Jb("splitaggregatename", i));
    }
  }

  // The result code path is put in the element map so that its value appears in the writer's
  // results for the check after fetching.
  if (!(StringHelper.LJ(executionContext.Ys("resultcodexpath")))) {
    elementMap.G(executionContext.Ys("resultcodexpath"), "resultcodexpath");
  }

  if (!(StringHelper.LJ(executionContext.Ys("resultsuccesscode")))) {
    elementMap.G(executionContext.Ys("resultsuccesscode"), "resultsuccesscode");
  }

  if (!(StringHelper.LJ(executionContext.Ys("")))) {
    elementMap.G(executionContext.Ys(""), "errormsgxpath");
  }

  ItemList2<string> repeatElements= new ItemList2<string>();
  for (int i= 0;(i < executionContext.Cg().YC("repeatelement"));i += 1) {
    repeatElements.Add(executionContext.Jb("repeatelement", i));
  }
  this.ResultWriter.R(StringHelper.bL(executionContext.Ys("indexparentnodes"), true));

  ItemList2<string> subRepeatElements= new ItemList2<string>();
  for (int i= 0;(i < executionContext.Cg().YC("subrepeatelement"));i += 1) {
    subRepeatElements.Add(executionContext.Jb("subrepeatelement", i));
  }
  this.ResultWriter.d(subRepeatElements);
  this.ResultWriter.w(elementMap, repeatElements, StringHelper.bL(executionContext.Ys("getallrepeatelementtags"), true));
  this.FetchAndParse(executionContext);
  if (PendingError != null) {
    throw PendingError;
  }

  CountingMap<string, ObservableList<string>> results= this.ResultWriter.S();
  // The first captured result code must equal resultsuccesscode, ignoring case. When no result
  // code was captured, any captured error message makes the operation throw.
  if (results.ContainsKey("resultcodexpath")) {
    if (!(results.T("resultcodexpath").P(0).ToLower().Equals(executionContext.Ys("resultsuccesscode").ToLower()))) {
      throw new ProviderException("XMLGetOps", results.T("").P(0));
    }
  } else {
    if (results.ContainsKey("errormsgxpath")) {
      throw new ProviderException("XMLGetOps", results.T("").P(0));
    }
  }
}
/// <summary>
/// When true, each row gets rows@next set to its running count before it is passed to the output.
/// </summary>
internal bool pushRowsNext= false;
public void Cleanup(IExecutionContext executionContext){
}
public void ProcessRows(ItemList2<IRequestParameters> rows){
  SequenceCursor<IRequestParameters> cursor= rows.Up();
  try {
    while (cursor.MoveNext()) {
      IRequestParameters row= cursor.Current;
      this.rowCount= (this.rowCount + 1);
      // rowCount spans all batches, so with Limit 10 the 11th row overall calls Abort and returns
      // without pushing that row.
      if ((this.rowLimit > 0) && (this.rowCount > this.rowLimit)) {
        this.Abort();
        return ;
      }
      // Decides per row whether aggregates are looked up by ordinal or by name.
      bool useVectorItems= StringHelper.bL(context.Ys("usevectoritems"), false);
      if (this.pushRowsNext) {
        row.sX("rows@next", StringHelper.LD(this.rowCount));
      }
      IRequestParameters output= context.Co();
      output.CQ(useVectorItems);
      output.CD("*");
      output.Ce(row);

      if ((HeaderFilter != null) && this.pushResponseHeaders) {
        CountingMap<string, string> headers= HeaderFilter.y();
        for (int i= 0;(i < context.YJ("pushresponseheader"));i += 1) {
          // Header names are lower-cased both for the lookup and for the output key, so
          // Content-Type is stored under header:content-type.
          string header= context.Jb("pushresponseheader", i).ToLower();
          output.sh(("header:" + header), headers.T(header));
        }
      }
      // For each aggregate name present in the output, its values are walked in position order and
      // joined with "\r\n" between them.
      int aggregateCount= context.YJ("aggregatename");
      for (int index= 0;(index < aggregateCount);index += 1) {
        string aggregateName= StringHelper.bt(context.Jb("aggregatename", index), "").ToLower();
        bool present= false;
        int ordinal= -1;
        if (useVectorItems) {
          ordinal= output.Cg(aggregateName);
          if (ordinal >= 0) {
            present= true;
          }
        } else {
          if (output.YC(aggregateName) > 0) {
            present= true;
          }
        }
        if (present) {

          // The key is lower-cased, while split aggregate paths are stored as given.
          string aggregateKey= context.Jb("aggregatename", index).ToLower();
          ValueJoiner joined= new ValueJoiner();
          int valueCount= useVectorItems ? output.YC(ordinal) : output.YC(aggregateName);
          for (int position= 0;(position < valueCount);position += 1) {
            if (joined.L() > 0) {
              joined.CX("\r\n");
            }
            if (useVectorItems) {
              joined.CX(output.sN(ordinal, position));
            } else {
              joined.CX(output.sN(aggregateName, position));
            }
            // A split path such as items[0] receives the value at that single position; a split
            // path equal to the bare aggregate name receives the whole joined text below.
            string indexedKey= aggregateKey + "[" + position + "]";
            if (this.splitAggregates.ContainsKey(indexedKey)) {
              output.sh(this.splitAggregates.T(indexedKey), useVectorItems ? output.sN(ordinal, position) : output.sN(aggregateName, position));
            }
          }
          if (this.splitAggregates.ContainsKey(aggregateKey)) {
            output.sh(this.splitAggregates.T(aggregateKey), joined.ToString());
          }
        }
      }
      context.CJ();
    }
  } finally {
    if ((cursor != null)) {
      ((IDisposable)cursor).Dispose();
    }
  }
}
internal bool pushResponseHeaders= false;
/// <summary>
/// Zero or below means no row limit.
/// </summary>
internal int rowLimit= 0;
internal int rowCount= 0;
}
}
