/*
 * Runs a saved-search request, using the search type from the query's searchtype filter when one
 * is given. It emits each returned row through AddRecord, gives it an internalid from
 * recordref_internalid when it lacks one, and tags it with that search type.
 */
using NetSuiteConnector;
using System.Drawing.Design;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.XPath;

namespace NetSuiteConnector
{
   internal class SearchTypeRouter : NetSuiteRequest, IRecordHandler, IResultSink
  {
          internal string SearchType = (string) null  ;
      
          public string GetDescription()
          {
              string description = ""     ;
              return description   ;
          }
          public void Execute(ConfigSource context)
          {
              Initialize(context)      ;
              // Only a value that passes the Ot check is handed to Record; AddRecord writes
              // SearchType for every row whatever it holds.
              SearchType = TypeMapper.uh((SearchFilter) Query.f().tv(), "searchtype");
              if (!StringUtil.Ot(SearchType))
              {
                  Record.qB("searchtype", SearchType);
              }
              ExecuteSync((IRecordHandler) new GetSavedSearchRequest(), context, Record, (IResultSink) this);
          }
          public void AddRecord(SearchRow row)
          {
              // Rows without internalid get their recordref_internalid value under that key before
              // being emitted.
              if (!row.Pn().ContainsKey("internalid"))
              {
                  ConnectionStringDictionary properties = (ConnectionStringDictionary) row.Pn();
                  properties.J("internalid", properties.C("recordref_internalid"));
              }
              Context.Pj().Fq(true);
              Context.Pj().Fc(row.Pn());
              Context.Pj().Fg(row.PF());
              Context.qY("searchtype", SearchType)      ;
              Context.Pc();
          }
  }
}
