/*
 * Fetches Twitter Ads statistics for an account or its entities and writes them as rows. GetEx
 * resolves the account id and, when needed, its timezone. It fills the shared criteria with entity
 * ids, time window, granularity, metric groups and placement, sends a GET to the stats endpoint
 * and parses the reply with ReadAggregatedResult, using this object as handler. FormatRows splits
 * metric values into one row per time step and queues them through SaveRow in collectedRows, which
 * GetEx then writes to the context. BuildTimeRange must run before GetMetricGroups, which needs
 * its start date.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{
  internal   class AccountStatsReader    : TwitterOperationBase , CommandBase , IResponseHandler
  {
    /// <summary>
    /// Filled by GetEx and BuildTimeRange; SetCommonFields reads entity, placement and granularity
    /// back from it, so output rows carry the values that were sent.
    /// </summary>
    private ConnectionPropertySet criteria;
    private string[] metrics;
    /// <summary>
    /// Selects the path in FormatRows: TOTAL writes one row, DAY steps dates with ExcelDate.c and
    /// any other value steps them with ExcelDate.h.
    /// </summary>
    private string granularity;
    private string accountId;

    public    void Execute(OperationContext obj_Context)
    { 
      context = obj_Context;
      ConnectionRegistry obj_Scope = new ConnectionRegistry(context.BP( ));
      try
      { 
        GetEx(obj_Scope);
      }
      catch(System.Exception objex)
      { 
        throw new ProtocolVersionException(StringUtil.bS(objex)); 
      }
      finally
      { 
        bool _tc1 = obj_Scope.g( );
        if (!_tc1)
          obj_Scope.Q( );
      } 
    }
    
    /// <summary>
    /// Gets the account list through AdsAccountsOperation and rejects an empty list. An accountId
    /// that StringUtil.Pl flags is filled from the first row. When StringUtil.TP(granularity,
    /// "HOUR") is false, it returns the timezone of the only account, or of the account whose id
    /// equals accountId. Otherwise, or when no id matches, it returns an empty string and
    /// BuildTimeRange skips the timezone step.
    /// </summary>
    private String GetAccountTimezone()
    {
      IInfoRow[] accts = context.Au((CommandBase)new AdsAccountsOperation(), context.BP( ));
      if (accts.Length == 0)
      {
        throw TwitterErrors.Create("500", "You must specify the AccountID connection property.");
      }

      if (StringUtil.Pl(accountId))
      {
        accountId = accts[0].BH("id");
      }
            
      if (!StringUtil.TP(this.granularity, "HOUR"))
      {
        if (accts.Length == 1)
        {
          return accts[0].BH("timezone");
        }
        for (int i = 0; i < accts.Length; i++)
        { 
          if (accts[i].BH("id").Equals(accountId))
          {
            return accts[i].BH("timezone");
          }
        }
      }
      return "";
    }
    
    // Get Twitter rows
    private void GetEx(ConnectionRegistry rowset)
    {
      base.InitializeAuthentication();      
      string str_Timezone = "";
      this.granularity = context.Gr("granularity");
      this.accountId = context.Gr("accountId");
      if (StringUtil.Pl(accountId) || !StringUtil.TP(this.granularity, "HOUR"))
      {
        // Runs before requestUri is built because it may assign accountId, which ends the path.
        // With an id given and the HOUR check true, it is skipped and no timezone is applied.
        str_Timezone = this.GetAccountTimezone();
      }
      // parse starttime and endtime, present it as iso 8601 time.
      string requestUri = "https://ads-api.twitter.com/2/stats/accounts/" + this.accountId; 

      // Set the query params
      criteria = new ConnectionPropertySet();
      this.metrics = StringUtil.Tu(context.Gr("metrics"), ",");

      String entityId = context.Gr("entityId");
      String entity = context.Gr("entity");

      // If entity not specified default to ACCOUNT and use accountId
      if (StringUtil.Pl(entityId) && StringUtil.Pl(entity)) 
      {  
        // With neither entityId nor entity given, the account itself is the entity; giving only
        // one of the two is rejected below.
        entityId = this.accountId;
        entity = "ACCOUNT";
      }
      else if (StringUtil.Pl(entityId) || StringUtil.Pl(entity))
      {
        throw TwitterErrors.Create("500", "You must specify the Entity and EntityId fields.");
      }

      StringBuilderList array_Ids = new StringBuilderList();
      
      if (!StringUtil.Pl(context.Gr("rows@next")))
      {
        entityId = StringUtil.Tu(context.Gr("rows@next"), "|")[0];  
      }
      // A value starting with ( is a list. Its inside goes through PathUtils.a and StringUtil.Tu
      // with a comma separator, and each item loses its first and last character through
      // Substring, so 'abc' becomes abc.
      if (entityId.StartsWith("("))
      {

        String[] ids = StringUtil.Tu(PathUtils.a(entityId, 1, (entityId.Length) - 1), ",");
        StringBuilderList joinedIds = new StringBuilderList();

        // We need to load the entity ids into batches of 19 per request
        // So if we're a batch of 19, load it otherwise start a new batch
        for (int j = 0; j < ids.Length; j++)
        {   
          String str = ids[j].Substring(1, ids[j].Length - 2);

          // Indexes 0 to 18 form this request's entity_ids, and every later id is collected in
          // array_Ids. Example: 25 ids send 19 now and leave 6 for the nextpage value set on the
          // last output row.
          if (j < 19)
          {
            joinedIds.Cn((joinedIds.O( ) == 0 ? str : ("," + str)));
          }
          else
          {
            array_Ids.Cn((array_Ids.O( ) == 0 ? str : ("," + str)));
          }
        }
        
        entityId = joinedIds.ToString();

      }

      criteria.l("entity_ids", entityId);
      criteria.l("entity", entity);

      // Writes start_time and end_time into criteria and returns the window start, which decides
      // the metric groups.
      ExcelDate st = this.BuildTimeRange(str_Timezone);

      criteria.l("granularity", this.granularity);
      criteria.l("metric_groups", GetMetricGroups(entity, st));
      criteria.l("placement", context.Gr("placement"));
      // Call Twitter Http API to get results 
      this.SendRequest(rowset, "GET", requestUri, criteria);     

      // Parse Twitter JSON Response

      ConnectionPropertySet array_Parser = new ConnectionPropertySet();
      // Maps paths under /json/request/params to the names start_time, end_time, entitytype and
      // placement; FormatRows looks up start_time and end_time.
      array_Parser.l("/json/request/params/start_time", "start_time");
      array_Parser.l("/json/request/params/end_time", "end_time");
      array_Parser.l("/json/request/params/entity", "entitytype");
      array_Parser.l("/json/request/params/placement", "placement");
    
      ReadAggregatedResult(rowset.h( ), "/json/data", this, array_Parser);

      context.BJ().BG(null);
      int i;
      // Each queued row is copied field by field to the context, skipping json:repeatelementorder,
      // then followed by context.Bo. nextpage is added only to the final row, and only when
      // array_Ids holds leftover ids.
      for (i = 0; i < this.collectedRows.g( ); i++)
      {
        IInfoRow curRow = this.collectedRows.yA(i);
        string[] array_Field = curRow.CD( );
        int j;
        for (j = 0; j < array_Field.Length; j++)
        {
          if (!StringUtil.TP(array_Field[j], "json:repeatelementorder"))
          {
            context.AI(array_Field[j], curRow.BH(array_Field[j]));
          }      
        }
        
        if (i == (this.collectedRows.g( ) - 1) && array_Ids.O( ) > 0)
        {
          context.AI("nextpage", array_Ids.ToString( ));
        }
        
        context.Bo( );
      }
    }

    /// <summary>
    /// Builds the window from starttime and endtime. With neither, both ends start at ExcelDate.R()
    /// and the start is moved by c(-7). With only one, the other end is that value moved by c(7) or
    /// c(-7), and with both, each is parsed. A max.Y(min, 0) above 7 is rejected. Unless
    /// StringUtil.Pl(timezone) holds, both ends are rebuilt through ExcelDate.i, and then both are
    /// written in DATE_FORMAT.
    /// </summary>
    private ExcelDate BuildTimeRange(string timezone)
    {
      String startTime = context.Gr("starttime");
      String endTime = context.Gr("endtime");
      ExcelDate min;
      ExcelDate max;
      if (StringUtil.Pl(startTime) && StringUtil.Pl(endTime))
      {
        max = ExcelDate.R();
        min = ExcelDate.R(); 
        min.c(-7); 
      }
      else if (!StringUtil.Pl(startTime) && StringUtil.Pl(endTime))
      {
        min = ExcelDate.S(startTime, false, true);
        max = ExcelDate.S(startTime, false, true);
        max.c(7);
      }
      else if (StringUtil.Pl(startTime) && !StringUtil.Pl(endTime))
      {
        max = ExcelDate.S(endTime, false, true);
        min = ExcelDate.S(endTime, false, true);
        min.c(-7);
      }
      else
      {
        min = ExcelDate.S(startTime, false, true);
        max = ExcelDate.S(endTime, false, true);
      }
      if ((max.Y(min, 0)) > 7) {
        throw TwitterErrors.Create("500","Time window must not exceed 7 days. Please correct the values of StartTime and EndTime fields.");
      }
      if (!(StringUtil.Pl(timezone)))
      {
        min = ExcelDate.i(min.T(), timezone);
        max = ExcelDate.i(max.T(), timezone);
      }
      criteria.l("start_time", min.Y(this.DATE_FORMAT));
      criteria.l("end_time", max.Y(this.DATE_FORMAT));
      return min;
    }

    /// <summary>
    /// ACCOUNT, FUNDING_INSTRUMENT, the CAMPAIGN/LINE_ITEM/PROMOTED_TWEET group and ORGANIC_TWEET
    /// each get a fixed list, and any other entity is rejected. The group list gains
    /// LIFE_TIME_VALUE_MOBILE_CONVERSION only when startDate.i against the date from
    /// ExcelDate.l(1436832000, false) is above 0.
    /// </summary>
    private String GetMetricGroups(string entity, ExcelDate startDate)
    {
      ExcelDate stat_date = ExcelDate.l(1436832000, false);
      Boolean useNewMetrics = false;
      String metricsGroup;
      if (startDate.i(stat_date) > 0) {
        useNewMetrics = true;
      }
      
      if (StringUtil.TP(entity, "ACCOUNT")) 
      {
        metricsGroup = "ENGAGEMENT";
      } 
      else if (StringUtil.TP(entity, "FUNDING_INSTRUMENT"))
      {
        metricsGroup = "ENGAGEMENT,BILLING";
      }
      else if (StringUtil.TP(entity, "CAMPAIGN") || StringUtil.TP(entity, "LINE_ITEM") || StringUtil.TP(entity, "PROMOTED_TWEET")) 
      {
        metricsGroup = ("ENGAGEMENT,BILLING,VIDEO,MEDIA,WEB_CONVERSION,MOBILE_CONVERSION" 
        + (useNewMetrics ? ",LIFE_TIME_VALUE_MOBILE_CONVERSION" : ""));
      }
      else if (StringUtil.TP(entity, "ORGANIC_TWEET"))
      {
        metricsGroup = "ENGAGEMENT,VIDEO";
      }
      else
      {
        throw TwitterErrors.Create("500","You have specified an invalid entity. Please refer to documentation for available entities.");
      }
      return metricsGroup;
    }
    
    /// <summary>
    /// With TOTAL it writes one row with the reply's start_time and end_time. Otherwise each metric
    /// with a value is split via StringUtil.Tu and removed from the parsed row, and one row is
    /// written per index. Each row holds that index's metric values, the id, and a start and end
    /// moved from start_time by the index and the index plus one. Example: values 4,5,6 give
    /// offsets 0-1, 1-2 and 2-3.
    /// </summary>
    public    void FormatRows(OperationContext obj_Context)
    { 
      string str_StartTime = obj_Context.BJ().BH("start_time");
      string str_EndTime = obj_Context.BJ().BH("end_time");
      if (StringUtil.TP(this.granularity, "TOTAL"))
      {
        obj_Context.AI("StartTime", str_StartTime);
        obj_Context.AI("EndTime", str_EndTime);
        this.SetCommonFields(obj_Context);
        this.SaveRow();
        return;
      }
      
      IInfoRow obj_Row = obj_Context.BJ( );
      ConnectionPropertySet obj_Metrics = new ConnectionPropertySet();

      string[] metricString = this.metrics;
      int l = 0;
      for (;  l < (metricString.Length);  l++)
      {   
        string curMetric = metricString[l];
        String mV = obj_Row.BH(curMetric);
        if (!StringUtil.Pl(mV))
        {
          string[] subList = StringUtil.Tu(obj_Row.BH(curMetric), ",");
          obj_Metrics.l(curMetric, subList);
          obj_Row.BG(curMetric);
          // The row count comes from the first metric with a value and, because the field is only
          // set while zero, holds for the life of the instance.
          if (_endDateIndex == 0)
          {
            this._endDateIndex = subList.Length;
          }
        }
      } //end outer for

      string str_Id = obj_Row.BH("id");

      // Set the metrics and granular to the object, parse the start/end accordingly
      // DAY, HOUR, TOTAL
      // Place TOTAL first
      for (int i = 0; i < _endDateIndex; i++)
      {
        for (int j =0; j < metricString.Length; j++) 
        {
          string curMetric = metricString[j];
          string[] m = (string[])obj_Metrics.E(curMetric);
          
          // Metrics without a value in the parsed row have no array and are left out of the row.
          if (m != null) 
          {
            obj_Context.AI(curMetric, m[i]);
          }      
        }
        
        obj_Context.AI("id", str_Id);
        
        ExcelDate start = ExcelDate.X(str_StartTime);
        ExcelDate end = ExcelDate.X(str_StartTime);
        
        if (StringUtil.TP(this.granularity, "DAY"))
        {
          start.c(i);
          end.c(i + 1);
        }
        else
        {
          start.h(i);
          end.h(i + 1);
        }
        obj_Context.AI("StartTime", start.ToString());
        obj_Context.AI("EndTime", end.ToString());
        this.SetCommonFields(obj_Context);
        this.SaveRow();
      } // end for
    }
    
    private void SetCommonFields(OperationContext obj)
    {
      obj.AI("AccountId", this.accountId);
      obj.AI("Entity", (String)criteria.E("entity"));
      obj.AI("Placement", (String)criteria.E("placement"));
      obj.AI("Granularity", (String)criteria.E("granularity"));
    }
    
    /// <summary>
    /// Takes a row from context.Br, passes it with the current row to StringUtil.Hg and queues it
    /// in collectedRows, which GetEx writes out after parsing.
    /// </summary>
    private void SaveRow()
    {
      IInfoRow obj_Row = context.Br( );
      StringUtil.Hg(context.BJ(), obj_Row, false);
      this.collectedRows.Add(obj_Row);
    }
    
    public    void SetRows(List2<IInfoRow> rows)
    { 
    }
    
    public    string GetDescription()
    { 
      String infoXML =  ""; 
      return infoXML;
    }

    List2<IInfoRow> collectedRows = new List2<IInfoRow>();
    /// <summary>
    /// The pattern fixes minutes and seconds at 00 and appends a literal Z, so sent times fall on
    /// whole hours.
    /// </summary>
    private string DATE_FORMAT = "yyyy-MM-dd'T'HH:00:00Z";
    private int _endDateIndex = 0;

  }
}
