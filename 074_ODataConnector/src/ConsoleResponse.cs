/*
 * Writes data records to the execution context's console stream as text, either as a labelled list
 * per item or as a fixed-width table. Configure picks the mode and column width. Each WriteItem
 * then builds the header and row fields for one record through FormatItem, Pad and Join, appends
 * them to buffer and flushes buffer through WriteToConsole. The first table item fixes the column
 * set kept in columns for every later item, so Configure has to run before the first WriteItem.
 */
using System;
namespace ODataConnector {
  internal sealed class ConsoleResponse : ResponseBase,IResponseWriter {
    /// <summary>
    /// Attribute names are sorted first, so list lines and table columns come out in alphabetical
    /// order. In table mode only the first call chooses the columns. Later records print values for
    /// those names only, in that order.
    /// </summary>
    private void FormatItem(DataRecord item) {
      ObjectList names=item.MR(null,false);
      string[] sortedNames=new string [names.m()];
      for (int index=0; index<names.m(); ++index) {
        sortedNames[index]=(string)names.o(index);
      }
      Array.Sort(sortedNames);
      // List mode prints one "##### Item N#####" banner, then a "name : values" line for each name
      // for which TextHelper.kr returns non-null.
      if (tableMode==0) {
        row+="\n  ##### Item "+itemCount+"#####\n";
        for (int index=0; index<sortedNames.Length; ++index) {
          string name=sortedNames[index];
          PEA attribute;
          attribute=TextHelper.kr(name);
          if (attribute!=null) {
            row+="\n"+Pad(name)+" : "+Join(item.MA(name,true));
          }
        }
      }
      else  if (columns==null) {
        columns=new ObjectList();
        for (int index=0; index<sortedNames.Length; ++index) {
          string name=sortedNames[index];
          PEA attribute;
          attribute=TextHelper.kr(name);
          // Names with no kr result, or whose P is "rss", get no column. The header shows the
          // attribute's E rather than the raw name.
          if (attribute==null || (attribute.P!=null && attribute.P.Equals("rss")))
            continue;
          columns.Add(name);
          header+=Pad(attribute.E);
          row+=Pad(Join(item.MA(name,true)));
          ++columnCount;
        }
        // If every name was filtered out, all names become columns, so the first table row is
        // never empty.
        if (columnCount==0) {
          for (int index=0; index<sortedNames.Length; ++index) {
            string name=sortedNames[index];
            PEA attribute;
            attribute=TextHelper.kr(name);
            columns.Add(name);
            header+=Pad(attribute.E);
            row+=Pad(Join(item.MA(name,true)));
            ++columnCount;
          }
        }
      }
      else  {
        for (int index=0; index<columns.m(); ++index) {
          string name=(string)columns.o(index);
          row+=Pad(Join(item.MA(name,true)));
        }
      }
    }
    /// <summary>
    /// columnCount, header and row are reset for each record, but itemCount is not, so the header
    /// is written only with the first record. In list mode header stays empty, so that first write
    /// adds just a blank line.
    /// </summary>
    public void WriteItem(ExecutionContext context, DataRecord item) {
      columnCount=0;
      ++itemCount;
      header="";
      row="";
      FormatItem(item);
      if (itemCount==1) {
        buffer.gL(header+"\n");
      }
      buffer.gL(row+"\n");
      WriteToConsole(context);
    }
    public void Flush(ExecutionContext context) {
      WriteToConsole(context);
    }
    /// <summary>
    /// The buffer is replaced after every write, also when context.bqn is null, in which case the
    /// text is dropped rather than kept for later. Any failure is rethrown as a ScriptException
    /// that includes the formatted inner error.
    /// </summary>
    private void WriteToConsole(ExecutionContext context) {
      try {
        byte [] data=AddressHelper.cD(buffer.ToString());
        if (!(context.bqn==null)) {
          context.bqn.TR(data);
          context.bqn.TM();
        }
        buffer=new DescriptionBuilder();
      }
      catch (Exception error){
        throw new ScriptException("rsb:console_repsonse","Unable to write to the console."+"The write failed because of the following error."+ExceptionFormatter.V(error));
      }
    }
    /// <summary>
    /// Null gives an empty string, and a single value is returned unchanged. Two or more values are
    /// joined with commas after each one passes through TextHelper.q with the comma separator array
    /// and '/'.
    /// </summary>
    private string Join(ObjectList values) {
      string result="";
      if (!(values==null)) {
        if (values.m()==1) {
          result=(string)values.o(0);
        }
        else  {
          char[] separators=new char[] {','};
          for (int index=0; index<values.m(); ++index) {
            if (index!=0)
              result+=',';
            result+=TextHelper.q((string)values.o(index),separators,'/');
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Text that is too long is cut and ends in " ...". string.Format then pads to columnWidth:
    /// with the default of 20, "{0,-20}" left-aligns in list mode and "{0,20}" right-aligns in
    /// table mode.
    /// </summary>
    private string Pad(string text) {
      if (text.Length>(columnWidth-1)) {
        text=StringUtil.H(text,0,columnWidth-6)+" ...";
      }
      string format="{0,";
      if (tableMode==0) {
        format+="-";
      }
      format+=columnWidth+"}";
      string result=string.Format(format,text);
      return result;
    }
    public void WriteError(ExecutionContext context, ScriptException error) {
      throw error;
    }
    /// <summary>
    /// bqh.blv switches to table mode. A parsed width of 0 keeps the current width, and anything up
    /// to 9 becomes 10, so "5" gives 10 and "30" gives 30.
    /// </summary>
    public void Configure(ExecutionContext context) {
      string width=context.bqh.q;
      if (context.bqh.blv) {
        tableMode=1;
      }
      if (width!=null) {
        int value=TextHelper.z(width);
        if (value!=0) {
          columnWidth=value;
        }
        if (columnWidth<=9) {
          columnWidth=10;
        }
      }
    }
    private int columnWidth=20;
    /// <summary>
    /// 0 is list mode and 1 is table mode.
    /// </summary>
    private int tableMode=0;
    private int columnCount=0;
    private ObjectList columns=null;
    private DescriptionBuilder buffer=new DescriptionBuilder();
    private int itemCount=0;
    private string header="";
    private string row="";
    public ConsoleResponse() {
    }
  }
}
