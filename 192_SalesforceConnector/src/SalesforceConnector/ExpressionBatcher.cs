/*
 * Decides how IN-list filters are sent when a query's text would be too long, working on the
 * filter settings map shared with the statement. ReduceFilters acts only when a list filter exists
 * and no parent-reference filter does. If the query fits, list filters are re-put with their width
 * or dropped from the map. If it does not fit, the smallest list filters stay inline while they
 * still fit, and one more gets a batch width sized to the space left. The rest are moved into
 * selectedFilters and the statement's bind values.
 */
using System;

namespace SalesforceConnector {
   internal class ExpressionBatcher
   {

      public ExpressionBatcher(ConnectionHandle connection, LookupMap<Object, Object> filterSettings, QueryStatementAdapter statement)
      {
         this.filterSettings = filterSettings;
         this.connection = connection;
         this.statement = statement;
         // Default limit on query text length in characters; when an HTTPTestFile property is set,
         // the limit is read from the connection with this default.
         int defaultLength = 99000;
         maxQueryLength = !DataUtils.IsNullOrEmpty(connection.GetProperty("HTTPTestFile")) ? connection.GetInt("", defaultLength) : defaultLength;
         selectedFilters = new ObjectList<Expression>();
      }

      public void ReduceFilters()
      {
         if (this.HasSplittableFilters())
         {
            SplitFilters();
         }
      }

      /// <summary>
      /// Returns true only when at least one list filter has a ListLiteral value and no parent
      /// filter has a ParentReferenceCriteria value; a parent reference disables splitting
      /// altogether.
      /// </summary>
      private bool HasSplittableFilters()
      {
         bool hasList = false;
         bool hasParentReference = false;
         IKeyEnumerator keys = filterSettings.GetKeys();
         while (keys.MoveNext())
         {

            RequestContext condition = (RequestContext)keys.GetCurrent();
            FilterSetting setting = (FilterSetting)filterSettings.Get(condition);
            if (!hasList && setting.IsListFilter() && condition.GetRight() is ListLiteral)
            {
               hasList = true;
            }
            else if (!hasParentReference && setting.IsParentFilter() && condition.GetRight() is ParentReferenceCriteria)
            {
               hasParentReference = true;
            }
         }
         bool result;
         if (hasParentReference)
         {
            result = false;

         }
         else
         {
            result = hasList;
         }
         return result;
      }

      private void SplitFilters()
      {
         // Current length of the generated query text, which is compared against maxQueryLength.
         int queryLength = statement.GetFieldPath(null).Length;
         bool tooLong = queryLength > this.maxQueryLength;
         if (tooLong)
         {        
            ObjectList<SizedFilter> candidates = new ObjectList<SizedFilter>();
            int totalSize = 0;
            IKeyEnumerator keys = filterSettings.GetKeys();
            while (keys.MoveNext())
            {

               RequestContext condition = (RequestContext)keys.GetCurrent();
               if (condition.GetRight() is ListLiteral && ((FilterSetting)filterSettings.Get(condition)).IsListFilter())
               {
                  SoqlWhereBuilder builder = statement.GetFilterInfo();
                  String criteria = builder.BuildCriteria(condition, "", false, false);
                  // Each list filter's cost is its criteria text length plus 10 characters.
                  int size = 10 + criteria.Length;
                  candidates.Add(new SizedFilter(condition, size));
                  totalSize += size;
               }
            }
            if (candidates.GetCount() >= 1)
            {
               // Length of the query with every list filter taken out; filters are added back to
               // it one by one.
               int remainingLength = queryLength - totalSize;
               if (candidates.GetCount() > 1)
               {
                  // Sorted largest first, so walking from the end tries the smallest filters
                  // first.
                  DataUtils.Sort<SizedFilter>(candidates, new SizeDescendingComparer());
               }
               int index = candidates.GetCount() - 1;
               // For example, with a limit of 99000, a query length of 120000 and list filters
               // costing 30000 and 5000, the walk starts at 85000. The 5000 filter fits (90000 <
               // 99000) and stays inline; the 30000 filter does not fit and is batched into the
               // 9000 characters left.
               while (index >= 0)
               {
                  int size;
                  SizedFilter candidate = candidates.Get(index);
                  RequestContext condition = candidate.GetFilter();
                  size = candidate.GetSize();
                  // A filter that still fits stays inline: a width of 750 is kept, and any other
                  // setting becomes hidden.
                  if (remainingLength + size < this.maxQueryLength)
                  {
                     FilterSetting setting = (FilterSetting)filterSettings.Get(condition);
                     if (setting.GetWidth() == 750)
                     {
                        this.ReplaceSetting(condition, new FilterSetting(FilterSetting.FilterMode.With_Width, 750));
                     }
                     else
                     {
                        this.ReplaceSetting(condition, new FilterSetting(FilterSetting.FilterMode.Hidden, -1));
                     }
                     remainingLength += size;
                     candidates.RemoveAt(index);
                  }
                  else
                  {
                     // The first filter that does not fit ends the walk, and its values are split
                     // into batches sized to the remaining space.
                     Expression[] values = ((ListLiteral)condition.GetRight()).GetItems();
                     int maxLength = -1;
                     if (condition.GetLeft() is AllDayEventField)
                     {
                        AllDayEventField field = (AllDayEventField)condition.GetLeft();
                        String tableName = this.GetTableName(field);
                        FieldTable table = QueryMetadata.GetTable(this.connection, tableName);
                        FieldDescriptor2 descriptor = table.GetField(field.GetName());
                        maxLength = this.GetMaxValueLength(descriptor);
                     }
                     // Without a usable field length, the longest value text is measured instead.
                     if (maxLength == -1)
                     {
                        Expression[] items = values;
                        for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                        {
                           Expression item = items[itemIndex];

                           int valueLength = item.GetValue().ToText("").Length;
                           if (valueLength > maxLength)
                           {
                              maxLength = valueLength;
                           }
                        }
                     }
                     int available = this.maxQueryLength - remainingLength;
                     bool quoted;
                     // The type of the first value decides whether the whole list is treated as
                     // quoted.
                     if (values[0].GetValue().GetValueType() == NullHandling.QuotedText)
                     {
                        quoted = true;
                     }
                     else
                     {
                        quoted = false;
                     }
                     // Each value costs one extra character, plus two more when the values are
                     // quoted text. For example, 18-character quoted ids cost 21 each, and with
                     // 9000 characters left the batch size is 9000 / 21 = 428.
                     maxLength++;
                     if (quoted)
                     {
                        maxLength += 2;
                     }
                     int batchSize = available / maxLength;
                     // A batch size of 0 means not even one value fits, so the filter stays in
                     // candidates and joins the leftovers below.
                     if (batchSize > 0)
                     {
                        selectedFilters.Add(condition.GetRight());
                        statement.GetBindValues().Add(condition.GetRight());
                        FilterSetting setting = (FilterSetting)filterSettings.Get(condition);
                        if (setting.GetWidth() == 750)
                        {
                           // A filter that had width 750 never gets a smaller batch.
                           batchSize = System.Math.Max(batchSize, 750);
                        }
                        this.ReplaceSetting(condition, new FilterSetting(FilterSetting.FilterMode.With_Width, batchSize));
                        candidates.RemoveAt(index);
                     }
                     break;
                  }
                  index--;
               }
               // Candidates not yet reached, plus the current one if its batch size was 0, are
               // moved out of the map into selectedFilters and the bind values as whole
               // conditions, whereas the batched filter contributed only its list literal.
               if (candidates.GetCount() > 0)
               {

                  IFieldEnumerator<SizedFilter> enumerator = candidates.Enumerate();
                  try
                  {
                     while (enumerator.MoveNext())
                     {

                        SizedFilter candidate = enumerator.Current;
                        RequestContext remaining = candidate.GetFilter();
                        selectedFilters.Add(remaining);
                        statement.GetBindValues().Add(remaining);
                        filterSettings.Remove(remaining);
                     }
                  }
                  finally
                  {
                     if (enumerator != null)
                     {
                        ((IDisposable)enumerator).Dispose();
                     }
                  }
               }
               candidates.Clear();
            }
         }
         else
         {

            // The query fits: list filters with width 750 are re-put with the same width, and all
            // other list filters are removed from the map.
            IKeyEnumerator keys = filterSettings.GetKeys();
            while (keys.MoveNext())
            {

               RequestContext condition = (RequestContext)keys.GetCurrent();
               FilterSetting setting = (FilterSetting)filterSettings.Get(condition);
               if (condition.GetRight() is ListLiteral && setting.IsListFilter())
               {
                  if (setting.GetWidth() == 750)
                  {
                     this.ReplaceSetting(condition, new FilterSetting(FilterSetting.FilterMode.With_Width, 750));
                  }
                  else
                  {
                     filterSettings.Remove(condition);
                  }
               }
            }
         }
      }

      private String GetTableName(AllDayEventField field)
      {
         // Uses the field's own table name and falls back to the statement's resolved name.
         String tableName = DataUtils.Coalesce(field.GetTableName(), this.statement.GetResolvedName());
         return tableName;
      }

      private void ReplaceSetting(RequestContext condition, FilterSetting setting)
      {
          filterSettings.Remove(condition);
          filterSettings.Put(condition, setting);
      }

      /// <summary>
      /// Data type codes 5, 6, 17 and 3 use the declared field length; code 16 uses 18 for id or
      /// reference fields; anything else returns -1 so the caller measures the values.
      /// </summary>
      private int GetMaxValueLength(FieldDescriptor2 descriptor)
      {
         int dataType = descriptor.GetDataType();
         int length;
         if (dataType == 5 || dataType == 6 || dataType == 17 || dataType == 3)
         {
            length = descriptor.GetLength();
         }
         else if (dataType == 16 && SalesforceDataLoader.IsIdOrReference(descriptor))
         {
            length = 18;
         }
         else
         {
            length = -1;
         }
         return length;
      }

      /// <summary>
      /// Filled only by SplitFilters, so it stays empty when nothing was split or the query fit.
      /// </summary>
      public ObjectList<Expression> GetSelectedFilters()
      {
         ObjectList<Expression> filters = selectedFilters;
         return filters;
      }

      private readonly int maxQueryLength;
      private readonly ConnectionHandle connection;
      private readonly LookupMap<Object, Object> filterSettings;
      private readonly ObjectList<Expression> selectedFilters;
      private readonly QueryStatementAdapter statement;

      /// <summary>
      /// Pairs a list filter with its measured criteria cost.
      /// </summary>
      private sealed class SizedFilter
      {

         public SizedFilter(RequestContext filter, int size)
         {
            this.size = size;
            this.filter = filter;
         }

         public int GetSize()
         {
            int result = size;
            return result;
         }

         public RequestContext GetFilter()
         {
            RequestContext result = this.filter;
            return result;
         }
         private readonly int size;
         private readonly RequestContext filter;
      }

      private sealed class SizeDescendingComparer
      : System.Collections.Generic.IComparer<ExpressionBatcher.SizedFilter>
      {

         /// <summary>
         /// Orders larger sizes first: for 30000 and 5000 the result is -25000, so 30000 sorts
         /// before 5000.
         /// </summary>
         public int Compare(ExpressionBatcher.SizedFilter first, ExpressionBatcher.SizedFilter second)
         {
            int result = second.GetSize() - first.GetSize();
            return result;
         }
      }
   }

}
