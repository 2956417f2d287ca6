/*
 * Runs a posting transaction summary query, can convert each row's amount into the currency of a
 * target subsidiary, and writes the rows out with a row cap and a next-page token. Execute builds
 * filters and columns and collects the summary rows through AddRecord into PendingRecords. It then
 * either passes a detached copy through LoadExchangeRates and ApplyConversion or writes the rows
 * as they are. Each later rate or subsidiary search clears and refills PendingRecords through the
 * same callback, so the summary rows are moved out first. Rates and subsidiary currencies live in
 * static caches shared by all instances and keyed by user and account.
 */
using NetSuiteConnector;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing.Design;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

namespace NetSuiteConnector
{
   /// <summary>
   /// Acts as both the request and its result sink: every ExecuteSync call here passes this
   /// instance, so returned rows arrive in AddRecord.
   /// </summary>
   internal class CurrencyConverter : NetSuiteRequest, IRecordHandler, IResultSink
  {
          /// <summary>
          /// Row cap, set in Execute from Query.f().y() only when that value is positive; 0 means
          /// WriteResults emits rows without a cap.
          /// </summary>
          private int maxRows = 0;

          /// <summary>
          /// Rows already accounted for, seeded from the page number at 1000 rows per page and
          /// raised by one for every row WriteResults sees, emitted or not.
          /// </summary>
          private int rowCount = 0;
      
          /// <summary>
          /// Always returns an empty string.
          /// </summary>
          public string GetDescription()
          {
              string description = ""     ;
              return description   ;
          }
          public void Execute(ConfigSource context)
          {
              Initialize(context)      ;
              // Has the user_account form; with an underscore added it equals the keyPrefix built
              // in the other methods, so both address the same subsidiaryCurrencies entries.
              userKey = Connection.DD("user") + "_" + Connection.DD(ProviderConstants2.AccountIdSetting)      ;
              nsVersion = NetSuiteRequest.GetNsVersionFromConnection(Connection)      ;
              nsVersionNumber = NetSuiteRequest.ParseNetSuiteVersion(nsVersion)      ;
              // Versions below 2017.2 are raised to 2017_2, both in nsVersion, which fills the
              // search XML namespaces, and in Record under nsversion; for example a parsed 2016.1
              // becomes 2017_2.
              if (nsVersionNumber < 2017.2)
              {
                  nsVersion = "2017_2"     ;
                  Record.qB("nsversion", nsVersion) ;
              }
              SearchQueryBuilder builder = new SearchQueryBuilder();
              builder.LoadSettings(Connection)      ;
              // Only select statements are handled; any other kind fails with a 500 error that
              // names the request.
              if (Query.C() != OperationKind.Select)
              {
                  throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", new object[1]
                  {
                    Query.J()
                  });
              }
              builder.RegisterSearchMetadata(Query.f().tg().b(), TypeMapper.h((Connection)context.nB("connection"), (string) null, (string) null, ((StatementMetadata)Query.f()).C(), true, true));
              builder.RegisterRecordType(Query.f().tg().b(), TypeMapper.Q(context, ((StatementMetadata)Query.f()).C()));
              builder.BuildJoin(Query.f());
              builder.GetCriteriaXml();
              string filters = builder.GetCriteriaXml();
              string columns = builder.GetColumnsXml();
              Record.qB("filters", filters);
              // When the StringUtil.Ot check holds for the builder's column XML, a fixed column
              // set is requested instead: period, account, parent item, item, entity, department,
              // class, location, subsidiary and book.
              string fields = StringUtil.Ot(columns) ? "        <platformCore:period>true</platformCore:period>\r\n" + "        <platformCore:account>true</platformCore:account>\r\n" + "        <platformCore:parentItem>true</platformCore:parentItem>\r\n" + "        <platformCore:item>true</platformCore:item>\r\n" + "        <platformCore:entity>true</platformCore:entity>\r\n" + "        <platformCore:department>true</platformCore:department>\r\n" + "        <platformCore:class>true</platformCore:class>\r\n" + "        <platformCore:location>true</platformCore:location>\r\n" + "        <platformCore:subsidiary>true</platformCore:subsidiary>\r\n" + "        <platformCore:book>true</platformCore:book>\r\n" : columns;
              Record.qB("fields", fields) ;
              // rows@next carries the token that WriteResults wrote for the next page, either a
              // page alone or page|operationId.
              string pageIndex = context.nn("rows@next");
              // When the Ot check holds for the token, paging starts at page 1 with no operation
              // id.
              if (StringUtil.Ot(pageIndex))
              {
                  pageIndex = "1";
              }
              else if (pageIndex.IndexOf('|') > 0)
              {
                  // A token such as "3|abc" is split at its first '|': the part after it goes to
                  // Record as operationid, and pageIndex keeps the part before it. A '|' at
                  // position 0 is not split, because IndexOf must be above 0.
                  Record.qB("operationid", TextSlicer.cD(pageIndex, pageIndex.IndexOf('|') + 1));
                  pageIndex = TextSlicer.l(pageIndex, 0, pageIndex.IndexOf('|'));
              }
              Record.qB("pageindex", pageIndex) ;
              // rowCount is seeded only when there is a positive cap, and pages count as 1000 rows
              // each; if yU yields 3 for page "3", rowCount starts at (3 - 1) * 1000 = 2000.
              if (Query.f().y() > 0)
              {
                  maxRows = Query.f().y()      ;
                  rowCount = (StringUtil.yU(pageIndex, 0) - 1) * 1000;
              }
              try
              {
                  // Cleared so that PendingRecords holds only the rows this request delivers
                  // through AddRecord.
                  PendingRecords.Clear()      ;
                  ExecuteSync((IRecordHandler) new GetPostingTransactionSummaryRequest(), context, Record, (IResultSink) this);
              }
              catch (ConnectorException2 ex)
              {
                  string message = StringUtil.kl(ex);
                  // An operation id carried in the paging token can be rejected as invalid. The
                  // request is then rerun from page 1 without an operation id, the first returned
                  // row supplies a fresh id, and the original page is requested again with that
                  // id.
                  if (!StringUtil.Ot(message) && message.IndexOf("Invalid getPostingTransactionSummary operation.") > -1 && !StringUtil.Ot(Record.Fa("operationid")))
                  {
                   PendingRecords.Clear();
                   Record.Fj("operationid");
                   Record.qB("pageindex", "1");
                   ExecuteSync((IRecordHandler) new GetPostingTransactionSummaryRequest(), context, Record, (IResultSink) this);
                   // If the fresh first page returns no rows, there is no operation id to reuse,
                   // so the original exception is rethrown.
                   if (PendingRecords.N() > 0)
                   {
                       string operationId = PendingRecords.x(0).Fa("operationid");
                       Record.qB("operationid", operationId);
                       Record.qB("pageindex", pageIndex);
                       PendingRecords.Clear();
                       ExecuteSync((IRecordHandler) new GetPostingTransactionSummaryRequest(), context, Record, (IResultSink) this);
                   }
                   else
                   {
                       throw   ;
                   }
                  }
                  else
                  {
                      // Any other connector error, or the invalid-operation error when Record
                      // holds no operation id, is rethrown unchanged.
                      throw     ;
                  }
              }
              // A ConvertToSubsidiary filter value selects the conversion path; ConvertToRateType
              // then picks average, historical or, by default, current rates.
              string convertToSubsidiary = TypeMapper.uh((SearchFilter) Query.f().tv(), "ConvertToSubsidiary");
              if (!StringUtil.Ot(convertToSubsidiary))
              {
                  LogMessageDetails(context, "Attempting to convert to currency " + convertToSubsidiary + ".", Connection.DD("Logfile"))  ;
                  // The rows are copied first because LoadExchangeRates clears and refills
                  // PendingRecords with rate and subsidiary search results, and the copy keeps the
                  // summary rows.
                  ItemList2<SearchRow> rows = CopyRows(PendingRecords);
                  string rateType = TypeMapper.uh((SearchFilter) Query.f().tv(), "ConvertToRateType");
                  LoadExchangeRates(rows, rateType, convertToSubsidiary) ;
                  LogMessageDetails(context, "Updating amounts for " + rows.N().ToString() + " results.", Connection.DD("Logfile"))  ;
                  ItemList2<SearchRow> convertedRows = ApplyConversion(rows, convertToSubsidiary, rateType);
                  WriteResults(convertedRows, true)      ;
              }
              else
              {
                  LogMessageDetails(context, "No ConvertToSubsidiary input, outputting currency as is.", Connection.DD("Logfile"))    ;
                  // PendingRecords is swapped for a new list before writing. WriteResults can
                  // start a subsidiary search that clears and refills PendingRecords, which would
                  // otherwise empty the list being written.
                  ItemList2<SearchRow> results = PendingRecords;
                  PendingRecords = new ItemList2<SearchRow>();
                  WriteResults(results, false)      ;
              }
          }
          /// <summary>
          /// Searches subsidiary currencies only when subsidiaryId has no entry under
          /// user_account_subsidiaryId. The search covers every subsidiary found in rows, not just
          /// subsidiaryId, so later rows mostly hit the cache. Nothing happens when the Ot check
          /// holds for subsidiaryId.
          /// </summary>
          public void EnsureSubsidiaryLookup(ItemList2<SearchRow> rows, string subsidiaryId)
          {
              if (!StringUtil.Ot(subsidiaryId))
              {
                  string key = Connection.DD("user") + "_" + Connection.DD(ProviderConstants2.AccountIdSetting) + "_" + subsidiaryId      ;
                  if (!subsidiaryCurrencies.ContainsKey(key))
                  {
                      LoadSubsidiaryCurrencies(rows)     ;
                  }
              }
          }
          /// <summary>
          /// Finds the currency of each distinct subsidiary in rows with one
          /// SubsidiarySearchAdvanced request and caches it under user_account_subsidiary. After a
          /// tolerated permission violation, this instance returns at once on every later call.
          /// </summary>
          public void LoadSubsidiaryCurrencies(ItemList2<SearchRow> rows)
          {
              if (permissionDenied)
              {
                  return        ;
              }
              ItemList2<string> subsidiaryIds = new ItemList2<string>();
              string subsidiaryId = null       ;
              foreach (SearchRow row in rows)
              {
                  subsidiaryId = row.Fa("subsidiary_internalid")      ;
                  // Duplicates are dropped so that each id appears once in the anyOf list; rows
                  // with subsidiaries 3, 3 and 7 give two search values.
                  if (!StringUtil.Ot(subsidiaryId) && !subsidiaryIds.Contains(subsidiaryId))
                  {
                      subsidiaryIds.Add(subsidiaryId)  ;
                  }
              }
              PathTracker searchValues = new PathTracker();
              foreach (string id in subsidiaryIds)
              {
                  searchValues.FX(string.Format("          <platformCore:searchValue platformCore:internalId=\"{0}\"/>\r\n", id));
              }
              // With no subsidiary ids collected, no search is sent.
              if (searchValues.f() <= 0)
              {
                  return        ;
              }
              // The criteria match any subsidiary whose internal id is in the list; nsVersion
              // fills both namespace versions of the search envelope.
              string criteria = "    <platformSearch:criteria>\r\n" + "      <platformSearch:basic>\r\n" + "        <platformCommon:internalId platformCommon:operator=\"anyOf\">\r\n" + searchValues.ToString()  + "        </platformCommon:internalId>\r\n" + "      </platformSearch:basic>\r\n" + "    </platformSearch:criteria>\r\n";
              string search = StringUtil.SJ("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" + "  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" + "    {3}" + "  </searchRecord>\r\n" + "</search>", new string[4]
              {
                this.nsVersion,
                this.nsVersion,
                "SubsidiarySearchAdvanced",
                criteria
              });
              Record.qB("query", search)  ;
              // Cleared because results arrive through AddRecord; leftover summary or rate rows
              // would otherwise be read as subsidiaries below.
              PendingRecords.Clear()      ;
              try
              {
                  ExecuteSync((IRecordHandler) new SearchRequest(), Context, Record, (IResultSink) this);
              }
              catch (ConnectorException2 ex)
              {
                  // A Permission Violation is tolerated only when there is no converttocurrency
                  // filter. It is then logged, permissionDenied blocks further searches from this
                  // instance, and the loop below still reads whatever PendingRecords holds. Every
                  // other error propagates.
                  string convertToCurrency = TypeMapper.uh((SearchFilter) Query.f().tv(), "converttocurrency");
                  if (StringUtil.Ot(convertToCurrency) && StringUtil.kl(ex).StartsWith("Permission Violation"))
                  {
                   LogMessageDetails(Context, StringUtil.kl(ex), Connection.DD("Logfile"));
                   permissionDenied = true;
                  }
                  else
                  {
                      throw  ;
                  }
              }
              for (int i = 0; i < PendingRecords.N(); ++i)
              {
                  SearchRow subsidiary = PendingRecords.x(i);
                  // A subsidiary with no currency is cached as an empty string, so ContainsKey
                  // succeeds and EnsureSubsidiaryLookup does not search for it again.
                  if (!StringUtil.Ot(subsidiary.Fa("currency_internalid")))
                  {
                      subsidiaryCurrencies.J(userKey + "_" + subsidiary.Fa("searchrow_internalid"), subsidiary.Fa("currency_internalid"));
                  }
                  else
                  {
                      subsidiaryCurrencies.J(userKey + "_" + subsidiary.Fa("searchrow_internalid"), "");
                  }
              }
          }
          /// <summary>
          /// Fills the static exchangeRates cache for each period and source subsidiary pair in
          /// rows that is not yet cached for targetSubsidiary. One consolidated exchange rate
          /// search covers all missing pairs, and rateType chooses the rate column. Source and
          /// target currencies come from subsidiaryCurrencies, and subsidiaries missing there are
          /// searched for. Rows already in the target subsidiary are skipped, so ApplyConversion
          /// leaves their amounts unchanged.
          /// </summary>
          public void LoadExchangeRates(ItemList2<SearchRow> rows, string rateType, string targetSubsidiary)
          {
              // Serializes rate loading across instances, because the caches it fills are static
              // and shared.
              lock (syncRoot)
              {
                  string keyPrefix = Connection.DD("user") + "_" + Connection.DD(ProviderConstants2.AccountIdSetting) + "_"      ;
                  // Holds one RateEntry per missing period and source subsidiary pair; the same
                  // entry objects are later stored in exchangeRates.
                  LookupTable<string, CurrencyConverter.RateEntry> pending = new LookupTable<string, CurrencyConverter.RateEntry>();
                  for (int i = 0; i < rows.N(); ++i)
                  {
                      SearchRow row = rows.x(i)      ;
                      string subsidiaryId = row.Fa("subsidiary_internalid")      ;
                      string periodId = row.Fa("period_internalid")      ;
                      if (!StringUtil.Ot(periodId) && !StringUtil.Ot(subsidiaryId))
                      {
                          // The pending key is user_account_period_subsidiary. The rate cache key
                          // adds the target subsidiary, so an entry cached for one target is not
                          // reused for a different target.
                          string key = keyPrefix + periodId + "_" + subsidiaryId    ;
                          // Example with target 5: rows from subsidiary 2 in period 10 and from
                          // subsidiary 5 in period 10 give one pending key, user_account_10_2. The
                          // subsidiary 5 row is skipped, and so is a pair already cached as
                          // user_account_10_2_5 or already pending.
                          if (!targetSubsidiary.Equals(subsidiaryId) && !exchangeRates.ContainsKey(key + "_" + targetSubsidiary) && !pending.ContainsKey(key))
                          {
                              pending.J(key, new CurrencyConverter.RateEntry(periodId, subsidiaryId, targetSubsidiary))   ;
                          }
                      }
                  }
                  // Nothing to fetch: every row was already cached, lay in the target subsidiary,
                  // or failed the period or subsidiary check.
                  if (pending.u() <= 0)
                  {
                      return        ;
                  }
                  ItemList<string> periodIds = new ItemList<string>();
                  ItemList<string> toSubsidiaries = new ItemList<string>();
                  ItemList<string> fromSubsidiaries = new ItemList<string>();
                  ConnectionStringCursor cursor = pending.J()      ;
                  // Distinct period, target and source ids are gathered here for the three anyOf
                  // lists of the rate search.
                  while (cursor.Ea())
                  {
                      CurrencyConverter.RateEntry entry = pending.w((string) cursor.EL())         ;
                      if (!periodIds.Contains(entry.PeriodId))
                      {
                          periodIds.Add(entry.PeriodId)      ;
                      }
                      if (!entry.FromSubsidiary.Equals(entry.ToSubsidiary))
                      {
                          if (!toSubsidiaries.Contains(entry.ToSubsidiary))
                          {
                              toSubsidiaries.Add(entry.ToSubsidiary)  ;
                          }
                          if (!fromSubsidiaries.Contains(entry.FromSubsidiary))
                          {
                              fromSubsidiaries.Add(entry.FromSubsidiary)  ;
                          }
                      }
                      else
                      {
                          entry.Rate = 1.0      ;
                      }
                  }
                  // Each id list becomes a run of searchValue elements, each on its own indented
                  // line.
                  PathTracker periodValues = new PathTracker();
                  StringEnumerator<string> periodEnumerator = periodIds.C();
                  try
                  {
                      while (periodEnumerator.MoveNext())
                      {
                          string periodId = periodEnumerator.Current;
                          periodValues.FX("\r\n          " + StringUtil.SJ("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", new string[1]
                          {
                            periodId
                          }));
                      }
                  }
                  finally
                  {
                      if (periodEnumerator != null)
                      {
                          ((IDisposable)periodEnumerator).Dispose();
                      }
                  }
                  PathTracker toValues = new PathTracker();
                  StringEnumerator<string> toEnumerator = toSubsidiaries.C();
                  try
                  {
                      while (toEnumerator.MoveNext())
                      {
                          string toSubsidiary = toEnumerator.Current;
                          toValues.FX("\r\n          " + StringUtil.SJ("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", new string[1]
                          {
                            toSubsidiary
                          }));
                      }
                  }
                  finally
                  {
                      if (toEnumerator != null)
                      {
                          ((IDisposable)toEnumerator).Dispose();
                      }
                  }
                  PathTracker fromValues = new PathTracker();
                  StringEnumerator<string> fromEnumerator = fromSubsidiaries.C();
                  try
                  {
                      while (fromEnumerator.MoveNext())
                      {
                          string fromSubsidiary = fromEnumerator.Current;
                          fromValues.FX("\r\n          " + StringUtil.SJ("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", new string[1]
                          {
                            fromSubsidiary
                          }));
                      }
                  }
                  finally
                  {
                      if (fromEnumerator != null)
                      {
                          ((IDisposable)fromEnumerator).Dispose();
                      }
                  }
                  // The criteria combine the three anyOf lists, so the search can return rates for
                  // any combination of listed target, source and period; rows that match no
                  // pending key are ignored below.
                  string rateCriteria = "    <platformSearch:criteria>\r\n" + "      <platformSearch:basic>\r\n" + "        <platformCommon:toSubsidiary platformCommon:operator=\"anyOf\">" + toValues.ToString()  + "\r\n" + "        </platformCommon:toSubsidiary>\r\n" + "        <platformCommon:fromSubsidiary platformCommon:operator=\"anyOf\">" + fromValues.ToString()  + "\r\n" + "        </platformCommon:fromSubsidiary>\r\n" + "        <platformCommon:period platformCommon:operator=\"anyOf\">" + periodValues.ToString()  + "\r\n" + "        </platformCommon:period>\r\n" + "      </platformSearch:basic>\r\n" + "    </platformSearch:criteria>\r\n";
                  string rateSearch = StringUtil.SJ("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" + "  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" + "    {3}" + "  </searchRecord>\r\n" + "</search>", new string[4]
                  {
                this.nsVersion,
                    this.nsVersion,
                    "ConsolidatedExchangeRateSearchAdvanced",
                    rateCriteria
                  });
                  Record.qB("query", rateSearch)      ;
                  // Cleared so that only rate rows from this search are read below.
                  PendingRecords.Clear()          ;
                  ExecuteSync((IRecordHandler) new SearchRequest(), Context, Record, (IResultSink) this);
                  for (int i = 0; i < PendingRecords.N(); ++i)
                  {
                      SearchRow rateRow = PendingRecords.x(i)        ;
                      string postingPeriod = rateRow.Fa("postingPeriod")        ;
                      string fromSubsidiary = rateRow.Fa("fromsubsidiary")        ;
                      // Rate rows are matched on period and source subsidiary only. One call has a
                      // single target, so that pair identifies the entry. When several rows match
                      // the same key, the last one sets the rate.
                      if (pending.ContainsKey(keyPrefix + postingPeriod + "_" + fromSubsidiary))
                      {
                          CurrencyConverter.RateEntry entry = pending.w(keyPrefix + postingPeriod + "_" + fromSubsidiary)        ;
                          // A rateType matching "average" reads averagerate, one matching
                          // "historical" reads historicalrate, and anything else, including no
                          // value, reads currentrate; 1.0 is the fallback handed to yy.
                          if (!StringUtil.Ot(rateType) && StringUtil.yW(rateType, "average"))
                          {
                              entry.Rate = StringUtil.yy(rateRow.Fa("averagerate"), 1.0)        ;
                          }
                          else if (!StringUtil.Ot(rateType) && StringUtil.yW(rateType, "historical"))
                          {
                              entry.Rate = StringUtil.yy(rateRow.Fa("historicalrate"), 1.0)        ;
                          }
                          else
                          {
                              entry.Rate = StringUtil.yy(rateRow.Fa("currentrate"), 1.0)          ;
                          }
                      }
                  }
                  // First pass: fills currencies from the cache and records each source or target
                  // subsidiary that has no cached currency, once.
                  ItemList<string> missingSubsidiaries = new ItemList<string>();
                  ConnectionStringCursor currencyCursor = pending.J()      ;
                  while (currencyCursor.Ea())
                  {
                      CurrencyConverter.RateEntry entry = pending.w((string) currencyCursor.EL())         ;
                      if (subsidiaryCurrencies.ContainsKey(keyPrefix + entry.FromSubsidiary))
                      {
                          entry.OriginalCurrency = subsidiaryCurrencies.w(keyPrefix + entry.FromSubsidiary)     ;
                      }
                      else if (!missingSubsidiaries.Contains(entry.FromSubsidiary))
                      {
                          missingSubsidiaries.Add(entry.FromSubsidiary)  ;
                      }
                      if (subsidiaryCurrencies.ContainsKey(keyPrefix + entry.ToSubsidiary))
                      {
                          entry.ConvertedCurrency = subsidiaryCurrencies.w(keyPrefix + entry.ToSubsidiary)     ;
                      }
                      else if (!missingSubsidiaries.Contains(entry.ToSubsidiary))
                      {
                          missingSubsidiaries.Add(entry.ToSubsidiary)  ;
                      }
                  }
                  // Missing subsidiaries are looked up in one SubsidiarySearchAdvanced request.
                  // Exceptions from it are not caught here, and currency_internalid is stored as
                  // returned.
                  if (missingSubsidiaries.cc() > 0)
                  {
                      PathTracker subsidiaryValues = new PathTracker();
                      StringEnumerator<string> subsidiaryEnumerator = missingSubsidiaries.C();
                      try
                      {
                          while (subsidiaryEnumerator.MoveNext())
                          {
                              string subsidiaryId = subsidiaryEnumerator.Current;
                              subsidiaryValues.FX(string.Format("          <platformCore:searchValue platformCore:internalId=\"{0}\"/>\r\n", subsidiaryId));
                          }
                      }
                      finally
                      {
                          if (subsidiaryEnumerator != null)
                          {
                              ((IDisposable)subsidiaryEnumerator).Dispose();
                          }
                      }
                      string subsidiaryCriteria = "    <platformSearch:criteria>\r\n" + "      <platformSearch:basic>\r\n" + "        <platformCommon:internalId platformCommon:operator=\"anyOf\">\r\n" + subsidiaryValues.ToString()  + "        </platformCommon:internalId>\r\n" + "      </platformSearch:basic>\r\n" + "    </platformSearch:criteria>\r\n";
                      string subsidiarySearch = StringUtil.SJ("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" + "  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" + "    {3}" + "  </searchRecord>\r\n" + "</search>", new string[4]
                      {
                    this.nsVersion,
                        this.nsVersion,
                        "SubsidiarySearchAdvanced",
                        subsidiaryCriteria
                      });
                      Record.qB("query", subsidiarySearch)      ;
                      // Cleared before this search as well; the rate rows are no longer needed,
                      // because their rates already sit in the pending entries.
                      PendingRecords.Clear()              ;
                      ExecuteSync((IRecordHandler) new SearchRequest(), Context, Record, (IResultSink) this);
                      for (int i = 0; i < PendingRecords.N(); ++i)
                      {
                          SearchRow subsidiary = PendingRecords.x(i)           ;
                          subsidiaryCurrencies.J(keyPrefix + subsidiary.Fa("searchrow_internalid"), subsidiary.Fa("currency_internalid"));
                      }
                  }
                  // Second pass: picks up the currencies just loaded. Subsidiaries the search did
                  // not return leave the RateEntry's empty-string defaults in place.
                  ConnectionStringCursor storeCursor = pending.J();
                  while (storeCursor.Ea())
                  {
                      CurrencyConverter.RateEntry entry = pending.w((string) storeCursor.EL())     ;
                      if (subsidiaryCurrencies.ContainsKey(keyPrefix + entry.FromSubsidiary))
                      {
                          entry.OriginalCurrency = subsidiaryCurrencies.w(keyPrefix + entry.FromSubsidiary);
                      }
                      if (subsidiaryCurrencies.ContainsKey(keyPrefix + entry.ToSubsidiary))
                      {
                          entry.ConvertedCurrency = subsidiaryCurrencies.w(keyPrefix + entry.ToSubsidiary);
                      }
                      // Entries are cached even when their currency stays unknown, so these pairs
                      // are not searched again. Entries still at rate 0.0, for which the search
                      // returned no row, are not cached, so their amounts stay unchanged.
                      if (entry.Rate != 0.0)
                      {
                          exchangeRates.J(keyPrefix + entry.PeriodId + "_" + entry.FromSubsidiary + "_" + entry.ToSubsidiary, entry);
                      }
                  }
              }
          }
          /// <summary>
          /// Adds conversion fields to each row from exchangeRates, keyed
          /// user_account_period_subsidiary_target. It returns a new list holding the same row
          /// objects, which are changed in place. Rates come only from the cache, so
          /// LoadExchangeRates must have run for targetSubsidiary; rows without a cached entry take
          /// the unconverted branch.
          /// </summary>
          public ItemList2<SearchRow> ApplyConversion(ItemList2<SearchRow> rows, string targetSubsidiary, string rateType)
          {
              string keyPrefix = Connection.DD("user") + "_" + Connection.DD(ProviderConstants2.AccountIdSetting) + "_"      ;
              ItemList2<SearchRow> converted = new ItemList2<SearchRow>(rows.N());
              for (int i = 0; i < rows.N(); ++i)
              {
                  SearchRow row = rows.x(i)      ;
                  string subsidiaryId = row.Fa("subsidiary_internalid");
                  string periodId = row.Fa("period_internalid");
                  // 0.0 is the fallback handed to yy for the amount.
                  double amount = StringUtil.yy(row.Fa("amount"), 0.0);
                  CurrencyConverter.RateEntry entry = exchangeRates.w(keyPrefix + periodId + "_" + subsidiaryId + "_" + targetSubsidiary);
                  if (entry != null)
                  {
                      row.qB("originalamount", amount.ToString());
                      // Amount 250 with rate 0.8 gives a convertedamount of 200; an amount of 0
                      // gives 0 without using the rate. Values are written with double.ToString in
                      // the current culture.
                      row.qB("convertedamount", (amount != 0.0 ? amount * entry.Rate  : 0.0).ToString());
                      row.qB("originalcurrency", entry.OriginalCurrency);
                      row.qB("convertedcurrency", entry.ConvertedCurrency);
                      row.qB("converttosubsidiary", entry.ToSubsidiary);
                      // The label is "Current" when no rate type was given but a target exists,
                      // which matches the currentrate default in LoadExchangeRates; otherwise
                      // rateType is written as given.
                      row.qB("converttoratetype", StringUtil.Ot(rateType) && !StringUtil.Ot(entry.ToSubsidiary) ? "Current" : rateType);
                  }
                  else
                  {
                      // No cached entry: the row is in the target subsidiary, failed the period or
                      // subsidiary check, or matched no rate row, so the amount is copied
                      // unchanged.
                      row.qB("originalamount", amount.ToString());
                      row.qB("convertedamount", amount.ToString());
                      row.qB("converttosubsidiary", targetSubsidiary);
                      row.qB("converttoratetype", StringUtil.Ot(rateType) && !StringUtil.Ot(targetSubsidiary) ? "Current" : rateType);
                      if (!StringUtil.Ot(targetSubsidiary))
                      {
                          // When the target's currency is cached, both currency fields get it,
                          // since the amount is left as it is.
                          EnsureSubsidiaryLookup(PendingRecords, targetSubsidiary);
                          if (subsidiaryCurrencies.ContainsKey(keyPrefix + targetSubsidiary))
                          {
                              string currency = subsidiaryCurrencies.w(keyPrefix + targetSubsidiary);
                              row.qB("originalcurrency", currency);
                              row.qB("convertedcurrency", currency);
                          }
                      }
                  }
                  converted.Add(row);
              }
              return converted;
          }
          /// <summary>
          /// Writes each row's fields to Context, adds the original amount and currency to
          /// unconverted rows, and applies the row cap and the next-page token. converted only
          /// chooses the log text and whether those unconverted extras are added.
          /// </summary>
          public void WriteResults(ItemList2<SearchRow> rows, bool converted)
          {
              string accountKey = Connection.DD("user") + "_" + Connection.DD(ProviderConstants2.AccountIdSetting)      ;
              if (converted)
              {
                  LogMessageDetails(Context, "Outputting results with converted currency.", Connection.DD("Logfile"));
              }
              else
              {
                  LogMessageDetails(Context, "Outputting results as is. Currency was not converted.", Connection.DD("Logfile"));
              }
              for (int i = 0; i < rows.N(); ++i)
              {
                  SearchRow row = rows.x(i);
                  // Each field name from Fm("*") is passed to Context.aX once for every index k
                  // below FD(fieldName), with the same name used for input and output.
                  string[] fieldNames = row.Fm("*");
                  for (int j = 0; j < fieldNames.Length; ++j)
                  {
                      string outputName = fieldNames[j];
                      string fieldName = fieldNames[j];
                      for (int k = 0; k < row.FD(fieldName); ++k)
                      {
                          Context.aX(outputName, row.qX(fieldName, k), k);
                      }
                  }
                  // Unconverted rows get originalamount from amount, and originalcurrency when the
                  // subsidiary's currency can be found. Here rows is the list detached in Execute,
                  // so a subsidiary search that clears PendingRecords leaves it intact.
                  if (!converted)
                  {
                      string subsidiaryId = row.Fa("subsidiary_internalid");
                      Context.qY("originalamount", row.Fa("amount"));
                      if (!StringUtil.Ot(subsidiaryId))
                      {
                          // The first lookup searches every subsidiary in rows at once, so later
                          // rows are served from the cache.
                          EnsureSubsidiaryLookup(rows, subsidiaryId);
                          if (subsidiaryCurrencies.ContainsKey(accountKey + "_" + subsidiaryId))
                          {
                              Context.qY("originalcurrency", subsidiaryCurrencies.w(accountKey + "_" + subsidiaryId));
                          }
                      }
                  }
                  // Rows past the cap are counted but not passed to Pc. With maxRows 3 and
                  // rowCount starting at 0, the rows at counts 0, 1 and 2 are emitted and the rest
                  // are skipped.
                  if (maxRows == 0 || !(rowCount >= maxRows))
                  {
                      // The next-page token is written only while at least one more row fits. With
                      // maxRows 3, the rows at counts 0 and 1 get it, but the row at count 2, the
                      // last one allowed, does not, because 2 >= 3 - 1.
                      if (!StringUtil.Ot(row.Fa("pageindex")) && (maxRows == 0 || !(rowCount >= maxRows - 1)))
                      {
                          string nextPage = row.Fa("pageindex");
                          string operationId = row.Fa("operationid");
                          // Token format is page or page|operationId, which Execute splits again
                          // at the '|'.
                          Context.qY("rows@next", nextPage + (StringUtil.Ot(operationId) ? "" : "|" + operationId));
                      }
                      Context.Pc();
                  }
                  // Counts every row, including skipped ones.
                  ++rowCount;
              }
          }
          /// <summary>
          /// Result callback for every ExecuteSync that passes this instance: each row is appended
          /// to PendingRecords, which is why each search clears it first.
          /// </summary>
          public void AddRecord(SearchRow row)
          {
              PendingRecords.Add(row);
          }
          /// <summary>
          /// Defaults to ProviderConstants2.ApiVersion until Execute parses the connection's
          /// version.
          /// </summary>
          private double nsVersionNumber = ProviderConstants2.ApiVersion;
      
          /// <summary>
          /// Version placed into the search XML namespaces; Execute replaces it, and it becomes
          /// 2017_2 when the connection's version is older.
          /// </summary>
          private string nsVersion = "2021_2";
      
          /// <summary>
          /// Set in Execute. Before that it is null, which concatenates as an empty string and
          /// gives cache keys that the keyPrefix-based lookups never match.
          /// </summary>
          private string userKey = (string) null  ;
      
          /// <summary>
          /// Shallow copy: a new list holding the same row objects, so clearing the source list
          /// leaves the copy intact.
          /// </summary>
          private ItemList2<SearchRow> CopyRows(ItemList2<SearchRow> rows)
          {
              ItemList2<SearchRow> copy = new ItemList2<SearchRow>(rows.N());
              for (int i = 0; i < rows.N(); ++i)
              {
                  copy.Add(rows.x(i));
              }
              return copy;
          }
          /// <summary>
          /// Set after a tolerated Permission Violation; it belongs to the instance, unlike the
          /// static caches.
          /// </summary>
          private bool permissionDenied = false;
      
          /// <summary>
          /// Rate cache shared by all instances, keyed user_account_period_from_to so that users
          /// and accounts do not share entries; this code only adds entries.
          /// </summary>
          private static LookupTable<string, CurrencyConverter.RateEntry> exchangeRates = new LookupTable<string, CurrencyConverter.RateEntry>();
      
          /// <summary>
          /// Currency id cache keyed user_account_subsidiary; an empty string marks a subsidiary
          /// whose search row had no currency.
          /// </summary>
          private static LookupTable<string, string> subsidiaryCurrencies = new LookupTable<string, string>();
      
          /// <summary>
          /// Lock object for LoadExchangeRates; it is static so that all instances share it.
          /// </summary>
          private static string syncRoot = "";
      
          /// <summary>
          /// One exchange rate from a source to a target subsidiary for one period, with the
          /// currency ids of both. A Rate of 0.0 marks an entry that no rate row matched.
          /// </summary>
          internal sealed class RateEntry
          {
              public string FromSubsidiary = "";
              public string OriginalCurrency = "";
              public string ToSubsidiary = "";
              public string ConvertedCurrency = "";
              public string PeriodId = "";
              public double Rate = 0.0;
      
              public RateEntry(string periodId, string fromSubsidiary, string toSubsidiary)
              {
                  this.PeriodId = periodId;
                  this.FromSubsidiary = fromSubsidiary;
                  this.ToSubsidiary = toSubsidiary;
              }
          }
      }
  }
