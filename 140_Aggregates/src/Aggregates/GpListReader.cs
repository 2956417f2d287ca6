/*
 * Runs a SELECT against a list and writes the results to the request context as rows. Execute
 * builds criteria XML and issues a GetListOperation, whose records come back through HandleRecord.
 * When lookupIds is on, the list pass turns each record into key XML instead of a row. FetchByKeys
 * then switches mode to Request and issues one GetByKeyOperation per key. BuildKeyTemplate must
 * run before the list request, because it builds the keyNodes tree that BuildKeyXml walks. Rows
 * that share a paging value wait in pendingRows and are written with a rows@next token of the form
 * "value|||From" or "value|||GreaterThan", from which a later request can resume.
 */
using System;
using System.Data;
using System.Collections.Generic;
using AnotherCode;
using EvdeFen.ODBC;
using Aggregates;
namespace Aggregates
{
  //--------------------------------------------------------------------------------------------------------
  // class GpListReader
  //--------------------------------------------------------------------------------------------------------
  internal partial class GpListReader : ServiceRequestBase, IRequestHandler, IRecordCallback
  {
    //----------------------------------------------------------------------------
    //
    // Instance fields
    //
    //----------------------------------------------------------------------------
    internal ObjectRegistry columnIndexes;
    /// <summary>
    /// Maps a lowercased internal path to a lowercased column name (built by BuildColumnMap).
    /// HandleRecord uses it once, on the first list record, to rename registry entries.
    /// </summary>
    internal KeyedCollection<string, string> columnMap;
    /// <summary>
    /// One key XML fragment per list record, collected only in Parent mode while lookupIds is set,
    /// and replayed one at a time by FetchByKeys.
    /// </summary>
    internal ColumnList<string> keyRecords;
    /// <summary>
    /// Root nodes of the key template tree. AddSchemaNodes builds it from schema metadata, and
    /// MapColumnPath fills in its leaf values.
    /// </summary>
    internal ColumnList<GpListReader.ResultNode> keyNodes;
    /// <summary>
    /// Parent while the list request runs and Request once FetchByKeys starts; HandleRecord
    /// branches on it.
    /// </summary>
    internal GpListReader.RequestMode mode;
    /// <summary>
    /// Parsed form of lastPagingValue, cached so a date paging column is parsed at most once per
    /// new value.
    /// </summary>
    internal DateTimeUtil lastPagingDate;
    internal string lastPagingValue;
    internal string pagingColumn;
    internal string listName;
    /// <summary>
    /// Number of rows queued under the current paging value. It is reset to 1 when the value
    /// advances, and a count of exactly 1000 turns the token suffix into "GreaterThan".
    /// </summary>
    internal int pagingCount;
    internal ResultCollection<DigestCollection> pendingRows;
    /// <summary>
    /// Counts every record emitted through HandleRecord. Execute's final flush clears tokens only
    /// while this is below 1000.
    /// </summary>
    internal int rowCount;
    /// <summary>
    /// Starts at 16 and is replaced only when a configured paging column is found among the table
    /// columns. The values 5 and 6 select the date comparison in HandleRecord.
    /// </summary>
    private int pagingColumnType;
    private string roleKey;
    internal KeyedCollection<string, string> outputValues;
    internal bool lookupIds;
    /// <summary>
    /// Makes the column renaming in HandleRecord happen on the first Parent-mode record only.
    /// </summary>
    internal bool firstRecord;
    //----------------------------------------------------------------------------
    // Constructor
    public GpListReader()
    {
      columnIndexes=new ObjectRegistry();
      columnMap=null;
      keyRecords=new ColumnList<string>();
      keyNodes=new ColumnList<GpListReader.ResultNode>();
      mode=GpListReader.RequestMode.Parent;
      lastPagingDate=null;
      lastPagingValue="";
      pagingColumn="";
      listName="";
      pagingCount=0;
      pendingRows=new ResultCollection<DigestCollection>();
      rowCount=0;
      pagingColumnType=16;
      outputValues=new KeyedCollection<string, string>();
      lookupIds=false;
      firstRecord=true;
    }

    //----------------------------------------------------------------------------
    // class ResultNode
    internal sealed class ResultNode
    {
      internal string Name;
      internal string Value;
      internal string Namespace;
      internal ColumnList<GpListReader.ResultNode> Children;
      /// <summary>
      /// Value holds the internal path of the column mapped to this node; it stays empty for nodes
      /// that only group children or that no column reached.
      /// </summary>
      internal ResultNode()
      {
        Name="";
        Value="";
        Namespace="";
        Children=new ColumnList<GpListReader.ResultNode>();
      }
    }

    //----------------------------------------------------------------------------
    // Handle
    public void Execute(RequestContext2 context)
    {
      // Stored before anything else, because HandleRecord and FetchByKeys use RequestContext
      // during the callbacks that context.md triggers.
      RequestContext=context;
      Initialize(context);
      ServiceQuery query=(ServiceQuery)context.sE("query");
      {
        if( query.H() != QueryOperatorType.Select )
        {
          throw (new RequestException(("The following query is not supported: " + query.F())));
        }
      }
      // The list name passes through three values: the name from the query, the table's resolved
      // name, and then the OTHER:PARENT value when the table carries one under the StringUtil.xD
      // test.
      listName=query.P().I();
      Npx table=ServiceUtil.y(context, listName, true);
      listName=table.F();
      {
        if( !StringUtil.xD(table.Xp("OTHER:PARENT")) )
        {
          listName=table.Xp("OTHER:PARENT");
        }
      }
      // Stays 0 (no cap) unless the query supplies a limit; FetchByKeys treats 0 as unlimited.
      int maxRows=0;
      {
        if( query.H() == QueryOperatorType.Select )
        {
          maxRows=query.L().j();
        }
      }
      // Must come after listName is final, because ResolveRoleKey checks it for the Policy list.
      ResolveRoleKey();
      ColumnInfo[] columns=ServiceUtil.F(context, table.F());
      // A "pagingcolumn" criterion picks the paging column. Without one, the first column that
      // FindKeyColumn finds is used; with one, its type is read from the table columns when
      // present there.
      this.pagingColumn=ServiceUtil.a(base.Query.P().nq(), "pagingcolumn");
      {
        if( StringUtil.xD(this.pagingColumn) )
        {
          this.pagingColumn=FindKeyColumn(columns);
        }
        else
        {
          ColumnList tableColumns=ServiceUtil.k(context, table.F());
          {
            if( tableColumns.S(this.pagingColumn) )
            {
              this.pagingColumnType=tableColumns.r(this.pagingColumn);
            }
          }
        }
      }
      CriteriaXmlBuilder builder=new CriteriaXmlBuilder();
      builder.SetListName(listName);
      // Passes the incoming rows@next token so the list resumes after a previous page.
      builder.SetKeyFields(this.pagingColumn, context.sq("rows@next"));
      builder.SetColumns(columns);
      builder.ProcessRequest(query.L());
      string criteriaXml=builder.GetCriteriaXml();
      outputValues=builder.GetOutputValues();
      bool ignoreErrors=Connection.RZ("IgnoreLookupIdErrors", true);
      // Both the table's OTHER:LISTISSUMMARY flag and the connection's LookupIds setting (default
      // false) must agree before the key lookup pass is used.
      this.lookupIds=StringUtil.Cl(table.Xp("OTHER:LISTISSUMMARY"), this.lookupIds) && Connection.RZ("LookupIds", false);
      // Built before the list request, because HandleRecord needs the map when the first record
      // arrives.
      this.columnMap=BuildColumnMap(columns);
      RequestData.qw("context", ServiceRequestBase.BuildContextXml(Connection, listName, roleKey));
      RequestData.qw("criteria", criteriaXml);
      RequestData.qw("gpobject", listName);
      string parentTable=table.Xp("OTHER:PARENT");
      {
        // Both branches run the same three steps: build the key template, list, then fetch by key.
        // The else branch forces lookupIds on, lets BuildKeyTemplate read key columns from the
        // parent table, and adds an item path for subrepeatpath.
        if( StringUtil.xD(parentTable) )
        {
          BuildKeyTemplate(columns, parentTable);
          RequestData.qw("repeatpath", table.Xp("other:listxpath"));
          context.md(new GetListOperation(), RequestData, this);
          FetchByKeys(table.Xp("other:getbykeyxpath"), "", ignoreErrors, maxRows, columns);
        }
        else
        {
          this.lookupIds=true;
          BuildKeyTemplate(columns, parentTable);
          RequestData.qw("repeatpath", table.Xp("other:listxpath"));
          context.md(new GetListOperation(), RequestData, this);
          FetchByKeys(table.Xp("other:getbykeyxpath"), table.Xp("other:itempath"), ignoreErrors, maxRows, columns);
        }
      }
      {
        // Handles rows still queued after every request has finished. With pagingCount at 1000
        // they keep their token. Otherwise, while rowCount is below 1000, they are written with
        // the token cleared. In any other case they are not written here. For example, 3 leftover
        // rows with pagingCount 3 and rowCount 10 are all written with rows@next set to "".
        if( pendingRows.a() > 0 )
        {
          {
            if( pagingCount == 1000 )
            {
              this.FlushPendingRows(pendingRows.a(), false);
            }
            else if( rowCount < 1000 )
            {
              this.FlushPendingRows(pendingRows.a(), true);
            }
          }
        }
      }
    }
    /// <summary>
    /// For the Policy list only, the role key is first sought in the query's criteria under
    /// "RoleKey". If that result fails the StringUtil.xD test, the connection's "RoleKey" value is
    /// used.
    /// </summary>
    private void ResolveRoleKey()
    {
      {
        if( StringUtil.CD("Policy", listName) )
        {
          roleKey=ServiceUtil.a(base.Query.L().nq(), "RoleKey");
        }
      }
      {
        if( StringUtil.xD(roleKey) )
        {
          roleKey=Connection.Am("RoleKey");
        }
      }
    }
    /// <summary>
    /// Does nothing unless lookupIds is set. If no Get&lt;listName&gt;ByKey schema element exists,
    /// lookupIds is switched off, so list records are emitted directly instead of being looked up.
    /// </summary>
    private void BuildKeyTemplate(ColumnInfo[] columns, string parentTable)
    {
      {
        if( this.lookupIds )
        {
          CriteriaGroup byKeyElement=(CriteriaGroup)(MetadataProvider.GetResourceMap().H((("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + listName) + "ByKey")));
          {
            if( byKeyElement == null )
            {
              this.lookupIds=false;
            }
            else
            {
              foreach( CriteriaNode element in byKeyElement.U )
              {
                AddSchemaNodes(keyNodes, element, false);
              }
              {
                if( !StringUtil.xD(parentTable) )
                {
                  columns=ServiceUtil.F(RequestContext, parentTable);
                }
              }
              foreach( ColumnInfo column in columns )
              {
                {
                  if( column.Er() )
                  {
                    // Splits the column's internal path on "_". For example, "CustomerKey_Id"
                    // gives ["CustomerKey","Id"]; the first segment becomes "key", and the node
                    // key→Id receives "CustomerKey_Id" as its Value.
                    string[] parts=StringUtil.hD(StringUtil.CQ(column.Xp("OTHER:INTERNALPATH"), ""), "_");
                    ColumnList<string> path=new ColumnList<string>();
                    foreach( string part in parts )
                    {
                      path.Add(part);
                    }
                    {
                      // Single-segment paths are never mapped, so those columns add nothing to the
                      // key XML.
                      if( path.op() > 1 )
                      {
                        {
                          if( path.qX(0).ToLower().EndsWith("key") || listName.Equals("HRRequisition") )
                          {
                            path.Q(0, "key");
                          }
                        }
                        this.MapColumnPath(keyNodes, path, StringUtil.CQ(column.Xp("OTHER:INTERNALPATH"), ""));
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// With isSibling false, a new node is created for element. With isSibling true, the last node
    /// in the list is reused, so every element chained through r merges its group children into the
    /// node of the element that starts the chain.
    /// </summary>
    private void AddSchemaNodes(ColumnList<GpListReader.ResultNode> nodes, CriteriaNode element, bool isSibling)
    {
      GpListReader.ResultNode node=null;
      {
        if( !isSibling )
        {
          node=new GpListReader.ResultNode();
          node.Name=element.j;
          node.Namespace=element.w;
          nodes.Add(node);
        }
        else
        {
          node=nodes.qX(nodes.op() - 1);
        }
      }
      {
        if( element is CriteriaGroup )
        {
          CriteriaGroup group=(CriteriaGroup)(element);
          foreach( CriteriaNode child in group.U )
          {
            AddSchemaNodes(node.Children, child, false);
          }
        }
      }
      {
        if( element.r != null )
        {
          AddSchemaNodes(nodes, element.r, true);
        }
      }
    }
    /// <summary>
    /// Walks the tree one segment at a time, taking the first node whose name matches the head of
    /// path. Removing that head makes path shrink to empty at the leaf, where the full internal
    /// path is stored. If no node matches at any level, a RequestException is thrown.
    /// </summary>
    private void MapColumnPath(ColumnList<GpListReader.ResultNode> nodes, ColumnList<string> path, string internalPath)
    {
      GpListReader.ResultNode match=null;
      {
        foreach( GpListReader.ResultNode node in nodes )
        {
          {
            if( StringUtil.CD(node.Name, path.qX(0)) )
            {
              match=node;
              path.RemoveAt(0);
              break;
            }
          }
        }
      }
      {
        if( match == null )
        {
          throw (new RequestException((("A problem occurred while reading the metadata for " + listName) + ".")));
        }
      }
      {
        if( path.op() > 0 )
        {
          this.MapColumnPath(match.Children, path, internalPath);
        }
        else
        {
          match.Value=internalPath;
        }
      }
    }
    public string GetPageToken()
    {
      string token="";
      return token;
    }
    /// <summary>
    /// Runs when keys were collected or a key path exists. Switching mode to Request before the
    /// loop makes HandleRecord emit each GetByKey result as a row.
    /// </summary>
    private void FetchByKeys(string keyPath, string itemPath, bool ignoreErrors, int maxRows, ColumnInfo[] columns)
    {
      {
        if( keyRecords.op() > 0 || !StringUtil.xD(keyPath) )
        {
          RequestData.qw("repeatpath", keyPath);
          {
            if( !StringUtil.xD(itemPath) )
            {
              RequestData.qw("subrepeatpath", (((keyPath + "/") + itemPath)));
            }
          }
          RequestData.sZ("criteria");
          mode=GpListReader.RequestMode.Request;
          {
            if( keyRecords.op() > 0 )
            {
              // Rebuilds columnIndexes from the columns' internal paths, so key lookup results map
              // to column positions differently from the list pass.
              ServiceUtil.s(columnIndexes, columns, "OTHER:INTERNALPATH", false, null);
            }
          }
          int fetched=0;
          foreach( string keyXml in keyRecords )
          {
            RequestData.qw("id", keyXml);
            // A failed key is logged with its XML when a logger exists, then skipped, unless
            // ignoreErrors is false, in which case the exception is rethrown.
            try
            {
              RequestContext.md(new GetByKeyOperation(), RequestData, this);
              fetched++;
            }
            catch (ServiceException)
            {
              {
                if( Connection != null && Connection.AU() != null )
                {
                  Connection.AU().o(1, LogCategory.cS, (("Request failed for Id: \r\n" + keyXml)));
                }
              }
              {
                if( !ignoreErrors )
                {
                  throw;
                }
              }
            }
            {
              // Only successful fetches count toward maxRows. With maxRows 5 and two failures, the
              // loop keeps going until five keys succeed or the keys run out.
              if( fetched >= maxRows && maxRows > 0 )
              {
                break;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Only columns whose name and internal path differ under StringUtil.CD get an entry; both
    /// sides are lowercased.
    /// </summary>
    private static KeyedCollection<string, string> BuildColumnMap(ColumnInfo[] columns)
    {
      KeyedCollection<string, string> map=new KeyedCollection<string, string>();
      {
        foreach( ColumnInfo column in columns )
        {
          string internalPath=StringUtil.CQ(column.Xp("OTHER:INTERNALPATH"), "");
          {
            if( !StringUtil.CD(column.N(), internalPath) )
            {
              map.V(internalPath.ToLower(), column.N().ToLower());
            }
          }
        }
      }
      return map;
    }
    /// <summary>
    /// Returns the name of the first column for which Er() holds, or "" when none does.
    /// </summary>
    private static string FindKeyColumn(ColumnInfo[] columns)
    {
      string keyColumn="";
      {
        foreach( ColumnInfo column in columns )
        {
          {
            if( column.Er() )
            {
              keyColumn=column.N();
              break;
            }
          }
        }
      }
      string result=keyColumn;
      return result;
    }
    /// <summary>
    /// Records become rows in Request mode, or in Parent mode when lookupIds is off. In Parent mode
    /// with lookupIds on, each record is only turned into key XML for the later by-key pass.
    /// </summary>
    public void HandleRecord(ParameterSet record)
    {
      {
        if( mode == GpListReader.RequestMode.Request || ( !this.lookupIds && mode == GpListReader.RequestMode.Parent ) )
        {
          rowCount++;
          {
            if( mode == GpListReader.RequestMode.Request )
            {
              ServiceUtil.T(record, RequestContext, columnIndexes);
            }
            else
            {
              {
                // On the first list record, the record's own column registry is adopted, and each
                // entry keyed by a mapped internal path is renamed to its column name at the same
                // index.
                if( firstRecord )
                {
                  firstRecord=false;
                  columnIndexes=(ObjectRegistry)(record.Ct());
                  TableTypeIterator keys=columnMap.k();
                  while( keys.Kl() )
                  {
                    string key=(string)keys.CZ();
                    {
                      if( columnIndexes.ContainsKey(key) )
                      {
                        int index=(int)(columnIndexes.x(key));
                        columnIndexes.Remove(key);
                        columnIndexes.V(columnMap.H(key), index);
                      }
                    }
                  }
                }
              }
            }
          }
          RequestContext.CU().dh(true);
          RequestContext.CU().dR(columnIndexes);
          bool queued=false;
          bool flush=false;
          string pagingValue=record.sJ(this.pagingColumn);
          {
            // A record is held back while its paging value is the first one seen or equal to the
            // current one. A larger value starts a new group and flushes the old one. A smaller
            // value, or an equal date, is emitted at once without queuing.
            if( !StringUtil.xD(pagingValue) )
            {
              {
                if( StringUtil.xD(lastPagingValue) )
                {
                  lastPagingValue=pagingValue;
                  pendingRows.Add(record.Cv());
                  pagingCount++;
                  queued=true;
                }
                else if( this.pagingColumnType == 6 || this.pagingColumnType == 5 )
                {
                  {
                    if( lastPagingDate == null )
                    {
                      lastPagingDate=DateTimeUtil.G(lastPagingValue, "yyyy-MM-dd'T'HH:mm:ss");
                    }
                  }
                  DateTimeUtil currentDate=DateTimeUtil.G(pagingValue, "yyyy-MM-dd'T'HH:mm:ss");
                  {
                    // Only a strictly later date advances the group; an equal or earlier date
                    // leaves queued false, so the record is written immediately below.
                    if( lastPagingDate.W(currentDate) == -1 )
                    {
                      lastPagingValue=pagingValue;
                      lastPagingDate=currentDate;
                      pendingRows.Add(record.Cv());
                      pagingCount=1;
                      queued=true;
                      flush=true;
                    }
                  }
                }
                else
                {
                  {
                    // For example, with values A, A, B: both A rows are queued and pagingCount
                    // reaches 2. B then sets lastPagingValue to B and pagingCount to 1, queues B,
                    // and flushes the two A rows with token "B|||From".
                    if( StringUtil.hG(lastPagingValue, pagingValue) < 0 )
                    {
                      lastPagingValue=pagingValue;
                      pendingRows.Add(record.Cv());
                      pagingCount=1;
                      queued=true;
                      flush=true;
                    }
                    else if( StringUtil.hG(lastPagingValue, pagingValue) == 0 )
                    {
                      pendingRows.Add(record.Cv());
                      pagingCount++;
                      queued=true;
                    }
                  }
                }
              }
            }
          }
          // The token is written into the record's row before the decision to emit or hold it, so
          // rows written directly also carry the current token.
          AppendPagingToken((DigestCollection)(record.Cv()));
          {
            if( !queued )
            {
              WriteOutputValues();
              RequestContext.Cp();
            }
          }
          {
            if( flush )
            {
              // Flushes every queued row except the one just added, which starts the new group.
              this.FlushPendingRows((pendingRows.a() - 1), false);
            }
          }
        }
        else
        {
          {
            if( this.lookupIds && mode == GpListReader.RequestMode.Parent )
            {
              keyRecords.Add(BuildKeyXml(new XmlStringBuilder(), keyNodes, record, "    "));
            }
          }
        }
      }
    }
    private void WriteOutputValues()
    {
      {
        if( outputValues != null )
        {
          TableTypeIterator keys=outputValues.k();
          while( keys.Kl() )
          {
            string key=(string)keys.CZ();
            RequestContext.CU().qw(key, outputValues.H(key));
          }
        }
      }
    }
    /// <summary>
    /// Writes up to count rows, oldest first. Each row gets the current token, or has it blanked
    /// when clearToken is set, and is removed from the queue only after it is written.
    /// </summary>
    private void FlushPendingRows(int count, bool clearToken)
    {
      for(int i=0; i < count && pendingRows.a() > 0; i++)
      {
        DigestCollection row=pendingRows.y(0);
        {
          if( !clearToken )
          {
            AppendPagingToken(row);
          }
          else
          {
            ClearPagingToken(row);
          }
        }
        RequestContext.CU().dU(row);
        WriteOutputValues();
        RequestContext.Cp();
        pendingRows.F(0);
      }
    }
    /// <summary>
    /// On first use, rows@next is registered at the index that columnIndexes.M() returns. The row
    /// is padded with nulls up to that index so the token lands in the same slot in every row. The
    /// token is lastPagingValue plus "|||From", or "|||GreaterThan" when exactly 1000 rows share
    /// the value.
    /// </summary>
    private void AppendPagingToken(DigestCollection row)
    {
      int index=columnIndexes.M();
      {
        if( !columnIndexes.ContainsKey("rows@next") )
        {
          columnIndexes.V("rows@next", index);
        }
        else
        {
          index=(int)(columnIndexes.x("rows@next"));
        }
      }
      {
        while( row.j() < index )
        {
          row.Add(null)
          ;
        }
      }
      {
        if( index < row.j() )
        {
          row.I(((lastPagingValue + "|||") + ((pagingCount == 1000 ? "GreaterThan" : "From"))), index);
        }
        else
        {
          row.Add(((lastPagingValue + "|||") + ((pagingCount == 1000 ? "GreaterThan" : "From"))));
        }
      }
    }
    /// <summary>
    /// Blanks the rows@next slot only when that column has already been registered by
    /// AppendPagingToken.
    /// </summary>
    private void ClearPagingToken(DigestCollection row)
    {
      {
        if( columnIndexes.ContainsKey("rows@next") )
        {
          int index=(int)(columnIndexes.x("rows@next"));
          {
            if( index <= row.j() )
            {
              row.I("", index);
            }
          }
        }
      }
    }
    /// <summary>
    /// Renders the template recursively, with two extra spaces of indent per level. A node with a
    /// Value becomes an element holding that column's record value. A node with children is written
    /// only when its children produce some text. A node with neither is skipped.
    /// </summary>
    private string BuildKeyXml(XmlStringBuilder builder, ColumnList<GpListReader.ResultNode> nodes, ParameterSet record, string indent)
    {
      {
        foreach( GpListReader.ResultNode node in nodes )
        {
          {
            if( !StringUtil.xD(node.Value) )
            {
              builder.dv(string.Format(((indent + "<{0} xmlns=\"{1}\">{2}</{0}>\r\n")), node.Name, node.Namespace, StringUtil.kI(record.sJ(node.Value))));
            }
            else if( node.Children.op() > 0 )
            {
              string childXml=BuildKeyXml(new XmlStringBuilder(), node.Children, record, (indent + "  "));
              {
                if( !StringUtil.xD(childXml) )
                {
                  builder.dv(string.Format(((((indent + "<{0} xmlns=\"{1}\">\r\n{2}") + indent) + "</{0}>\r\n")), node.Name, node.Namespace, childXml));
                }
              }
            }
          }
        }
      }
      string result=builder.ToString();
      return result;
    }
  }
}
