/*
 * Reads per-table slice settings from metadata (slice column, slice template, always-slice and
 * auto-slice flags) and uses them in two ways. ApplySliceFilters adds an IN-subquery condition on
 * the slice column for each FROM and JOIN part of a request, unless WHERE already filters that
 * part by slice column or key. SplitByTenant instead breaks one SELECT into several plan items,
 * one per collected slice value and TenantId value, each narrowed by TenantSliceRewriter. Every
 * getter fetches the table record again and turns a XeroException into false or null.
 */
using System;
using System.Data;
using System.Reflection;
namespace ProviderSettings
{
    using System;

    class TableDescriptor:SliceHelperBase
    {
        /// <summary>
        /// These are the keys the getters below read from the table's metadata record.
        /// </summary>
        static readonly String SliceColumnKey = "other:sliceColumn";
        static readonly String SliceTemplateKey = "other:sliceTemplate";
        static readonly String AlwaysSliceKey = "other:alwaysSlice";
        static readonly String AutoSliceKey = "other:autoSlice";
        /// <summary>
        /// True when the table record names a non-empty slice column. A lookup failure reads as no
        /// slicing.
        /// </summary>
        public static bool HasSliceColumn(ConnectionContext connection, String table)
        {
            try
            {
                MetadataRecord record = XeroMetadata.GetTableRecord(connection, null, null, table, true, true);
                return !NameEncoder.IsNullOrEmpty(record.GetProperty(SliceColumnKey));
            }
            catch (XeroException)
            {
                return false;
            }
        }
        public static String GetSliceColumn(ConnectionContext connection, String table)
        {
            try
            {
                MetadataRecord record = XeroMetadata.GetTableRecord(connection, null, null, table, true, true);
                return record.GetProperty(SliceColumnKey);
            }
            catch (XeroException)
            {
                return null;
            }
        }
        public static String GetSliceTemplate(ConnectionContext connection, String table)
        {
            try
            {
                MetadataRecord record = XeroMetadata.GetTableRecord(connection, null, null, table, true, true);
                return record.GetProperty(SliceTemplateKey); 
            }
            catch (XeroException)
            {
                return null;
            }
        }
        /// <summary>
        /// An always-sliced table is narrowed whatever the autoSlice argument of ApplySliceFilters
        /// is. An auto-sliced table is narrowed only when that argument is true.
        /// </summary>
        public static bool IsAlwaysSliced(ConnectionContext connection, String table)
        {
            try
            {
                MetadataRecord record = XeroMetadata.GetTableRecord(connection, null, null, table, true, true);
                return NameEncoder.ToBool(record.GetProperty(AlwaysSliceKey), false);
            }
            catch (XeroException)
            {
                return false;
            }
        }
        public static bool IsAutoSliced(ConnectionContext connection, String table)
        {
            try
            {
                MetadataRecord record = XeroMetadata.GetTableRecord(connection, null, null, table, true, true);
                return NameEncoder.ToBool(record.GetProperty(AutoSliceKey), false);
            }
            catch (XeroException)
            {
                return false;
            }
        }
        public static void ApplySliceFilters(ConnectionContext connection, QueryRequest request, bool autoSlice)
        {
            // A request whose FROM alias is "@slicetemplate" gets no slice filters. The null check
            // keeps GetAlias from being called on a missing FROM part.
            if (request.GetFromPart() != null && request.GetFromPart().GetAlias().Equals("@slicetemplate"))
            {
                return;
            }
            TenantList<SliceTenant> joins = request.GetJoins();
            // Slot 0 holds the FROM part and slot i+1 holds the part of join i, so a query with
            // two joins yields three parts. Null parts are skipped below.
            QueryFilterPart[] parts = new QueryFilterPart[1+joins.Count()];
            parts[0] = request.GetFromPart();
            for (int i = 0; i < joins.Count(); i++ )
            {
                parts[i+1] = joins.Get(i).GetPart();
            }
            for (int partIndex = 0; partIndex < parts.Length; partIndex++)
            {
                if (parts[partIndex] == null)
                {
                    continue;
                }
                String table = parts[partIndex].GetTableName();
                // For the Files schema's Associations table, an ObjectId filter also counts as
                // already narrowed (checked below).
                bool isFileAssociations = NameEncoder.EqualsIgnoreCase(connection.GetProperty("Schema"),"Files") && NameEncoder.EqualsIgnoreCase(table,"Associations");
                // The empty branches act as skips. A part with no slice column is left alone, and
                // so is one that is neither always-sliced nor auto-sliced with autoSlice on.
                if (!HasSliceColumn(connection, table))
                {
                }
                else if (!IsAlwaysSliced(connection, table) && !(IsAutoSliced(connection, table) && autoSlice))
                {
                }
                else
                {
                    string sliceColumn = GetSliceColumn(connection, table);
                    QueryExpression where = request.GetWhere();
                    // A part already filtered with = or IN on its slice column, on Id, or (Files
                    // Associations only) on ObjectId is not narrowed further.
                    if (where != null)
                    {
                        if (HasKeyFilter(where, parts[partIndex].GetAlias(), sliceColumn))
                        {
                            continue;
                        }
                        else if (HasKeyFilter(where, parts[partIndex].GetAlias(), "Id"))
                        {
                            continue;
                        }
                        else if (isFileAssociations && HasKeyFilter(where,parts[partIndex].GetAlias(),"ObjectId"))
                        {
                            continue;
                        }
                    }
                    // A TenantId found in WHERE is checked as a tenant GUID and added to the
                    // template subquery. An invalid value throws before any filter is added.
                    String tenantId = XeroMetadata.FindValue(request.GetWhere(), "TenantId");
                    String template = GetSliceTemplate(connection, table);
                    QueryStringBuilder sql = new QueryStringBuilder();
                    // Example: table T, alias t, slice column C, template "SELECT C FROM S" and
                    // tenant g give SELECT * FROM [T] WHERE [t].[C] IN (SELECT C FROM S WHERE
                    // TenantId = 'g'). A template already containing "WHERE" gets " AND " instead.
                    sql.Append("SELECT * FROM [").Append(table).Append("]");
                    sql.Append(" WHERE [").Append(parts[partIndex].GetAlias()).Append("]");
                    sql.Append(".[").Append(sliceColumn).Append("]");
                    sql.Append(" IN (").Append(template);
                    if (!NameEncoder.IsNullOrEmpty(tenantId))
                    {
                        if (!XeroConnectionHelper.IsValidTenantGuid(tenantId))
                        {  
                            throw new XeroException("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
                        }
                        if (template.Contains("WHERE"))
                        {
                            sql.Append(" AND ");
                        }
                        else
                        {
                            sql.Append(" WHERE ");
                        }
                        sql.Append(" TenantId = '").Append(tenantId).Append("'");
                    }
                    sql.Append(")");
                    // The text is parsed only to get its WHERE expression, which is added to the
                    // original request. The SELECT * FROM part is not used.
                    QueryTerm term = QueryTerm.Parse(sql.ToString());
                    request.AddFilter(term.GetRequest().GetWhere());
                }
            }
        }
        /// <summary>
        /// Searches only through AND nodes, so a match under OR or any other logical operator does
        /// not count. A comparison matches when three things hold: the property's source alias
        /// equals alias (a property with no source counts as alias), the text on the non-property
        /// side equals column, and the operator is = or IN.
        /// </summary>
        private static bool HasKeyFilter(QueryExpression expression, String alias, String column)
        {
            if (expression is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)expression;
                LogicalOperator op = logical.GetOperator();
                if (op == LogicalOperator.And)
                {
                    if (HasKeyFilter(logical.GetLeft(), alias, column))
                    {
                        return true;
                    }
                    return HasKeyFilter(logical.GetRight(), alias, column);
                }
            }
            else if (expression is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)expression;
                ComparisonOperator op = comparison.GetOperator();
                PropertyReference property = null;
                String value = null;
                if (comparison.GetLeft() is PropertyReference)
                {
                    property = (PropertyReference)comparison.GetLeft();
                    value = comparison.GetRightText();
                }
                else if (comparison.GetRight() is PropertyReference)
                {
                    property = (PropertyReference)comparison.GetRight();
                    value = comparison.GetLeftText();
                }
                if (property == null)
                {
                    return false;
                }
                String source;
                if (property.GetSource() == null)
                {
                    source = alias;
                }
                else
                {
                    source = property.GetSource().GetAlias();
                }
                bool isMatchOperator = (op == ComparisonOperator.In) || (op == ComparisonOperator.Equal);
                if (NameEncoder.EqualsIgnoreCase(source, alias) && NameEncoder.EqualsIgnoreCase(value, column) && isMatchOperator)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null, meaning no split, in three cases: the term is not a SELECT, the table has
        /// no slice column, or WHERE yields neither slice-column values nor TenantId values.
        /// </summary>
        public QueryPlanItem[] SplitByTenant(QueryContext context, QueryPlanItem item)
        {
          QueryTerm term = item.GetTerm();
          if (term.GetKind() != FilterKind.Select)
          {
            return null;
          }
          QueryRequest request = term.GetRequest();
          string table = ((QueryNode)request).GetTableName();
          if (!TableDescriptor.HasSliceColumn(context, table))
          {
            return null;
          } 

          string sliceColumn = TableDescriptor.GetSliceColumn(context, table);          
          ItemList<string> tenantIds = new ItemList<string>();
          XeroMetadata.CollectValues(request.GetWhere(), tenantIds, "TenantId");
          
          //Can't query on whole table at the moment, just the single column
          ItemList<string> sliceValues = new ItemList<string>();    
          XeroMetadata.CollectValues(request.GetWhere(), sliceValues, sliceColumn);
          if (sliceValues.Count() == 0 && tenantIds.Count() == 0)
          {
              return null;
          }
          // Builds one plan item per collected slice value, each a clone of the request rewritten
          // to that one value. Example: if CollectValues gathers 'a' and 'b' for C, two items
          // result, one filtered by C = 'a' and one by C = 'b'.
          QueryPlanItem[] items = new QueryPlanItem[sliceValues.Count()];
          for (int k = 0; k < sliceValues.Count(); k++)
          {
              TenantSliceRewriter rewriter = new TenantSliceRewriter(sliceColumn, sliceValues.Get(k));
              QueryTerm sliceTerm = new QueryTerm((QueryWrapper)request.Clone());
              // A XeroException passes through unchanged. Any other failure from rewriting is
              // wrapped in a XeroException that keeps the original as its inner exception.
              try
              {
                  rewriter.Rewrite(sliceTerm);
                  items[k] = new QueryPlanItem(sliceTerm, 1);
              }
              catch (XeroException)
              {
                  throw;
              }
              catch (Exception ex)
              {
                  throw new XeroException("Xero", NameEncoder.GetMessage(ex), ex);
              }              
          }
          // With TenantId values but no slice values the loop produced nothing, so one unmodified
          // clone becomes the base for tenant expansion.
          if (items.Length == 0)
          {
              QueryTerm baseTerm = new QueryTerm((QueryWrapper)request.Clone());
              QueryPlanItem[] single ={ new QueryPlanItem(baseTerm, 1) };
              items = single;
          }
          QueryPlanItem[] result = ExpandTenants(items, tenantIds, request);
          // Null is returned only if every entry is null.
          for (int k=0;k<result.Length;k++)
          {
              if (result[k] != null)
              {
                  return result;
              }
          }
          return null;
        }

        /// <summary>
        /// Crosses every item with every TenantId value, placing item e with tenant g at index e *
        /// tenantCount + g. Example: 2 items and 3 tenants give 6 items, and item 1 with tenant 2
        /// lands at index 5. With no tenant values, the items come back as they are.
        /// </summary>
        private QueryPlanItem[] ExpandTenants(QueryPlanItem[] items, ItemList<String> tenantIds, QueryNode node)
        {
          if (tenantIds.Count() == 0)
          {
            return items;
          }
          QueryPlanItem[] expanded = new QueryPlanItem[items.Length * tenantIds.Count()];
          for (int e = 0; e < items.Length; e++)
          {
            // Each copy is cloned from the item's node, not the original request, so the slice
            // rewrite made earlier is kept.
            QueryNode itemNode = items[e].GetTerm().GetNode();
            for (int g = 0; g < tenantIds.Count(); g++)
            {
              TenantSliceRewriter rewriter = new TenantSliceRewriter("TenantId", tenantIds.Get(g));
              QueryTerm tenantTerm = new QueryTerm((QueryWrapper)itemNode.Clone());
              try
              {
                rewriter.Rewrite(tenantTerm);
                expanded[e * tenantIds.Count() + g] = new QueryPlanItem(tenantTerm, 1);
              }
              catch (XeroException)
              {
                throw;
              }
              catch (Exception ex)
              {
                throw new XeroException("Xero", NameEncoder.GetMessage(ex), ex);
              }
            }
          }
          return expanded;
        }
    }
}
