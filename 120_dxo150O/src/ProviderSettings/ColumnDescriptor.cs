/*
 * Decides whether ORDER BY and WHERE work on a table can use the optimized path, using column
 * metadata flags such as other:optimizedorderby, other:optimizedfilter, other:xeroid and
 * other:xpath. LoadOptimizedMetadata has to run first, because it is the only code here that fills
 * metadata and useOptimizedFiltersOnly, which CanUseOptimizedOrder and CanOptimizeFilter read.
 * When useOptimizedFiltersOnly is on, a column must carry the matching optimized flag. Otherwise
 * any column the metadata knows is accepted, subject to IsOrderableColumn for ordering. A failed
 * metadata lookup makes the answer false rather than an error.
 */
using System;
using System.Reflection;
namespace ProviderSettings
{
    using System;
    class ColumnDescriptor : OptimizedFilterBase
    {
        protected internal override bool CanUseOptimizedOrder(OrderByClause order)
        {
            //handle orderby
            string schema = NameEncoder.DefaultIfEmpty(context.GetProperty("Schema"), "Accounting");
            string columnName = order.GetColumnName();
            if (NameEncoder.EqualsIgnoreCase("Assets", schema))
            {
                return false;
            }

            MetadataElement element = null;
            bool optimized = false;
            // A missing element or unreadable flag throws and is treated as not optimizable. If
            // LoadOptimizedMetadata failed, metadata is still null, and the resulting exception
            // lands in the same catch.
            try
            {
              element = metadata.GetElement(columnName);
              optimized = NameEncoder.ToBool(element.GetProperty("other:optimizedorderby"), false);
            }
            catch (Exception)
            {
                return false;
            }
            
            if (useOptimizedFiltersOnly)
            {
                if (optimized)
                {
                    return IsOrderableColumn(element);
                }
                return false;
            }
            return IsOrderableColumn(element);
        }
      
      /// <summary>
      /// A column is orderable only when its other:xpath contains no "/", and a key column must
      /// also be flagged other:xeroid. Example: xpath "Contact/Name" gives false, and so does a key
      /// column without the xeroid flag.
      /// </summary>
      bool IsOrderableColumn(MetadataElement element)
      {
        bool isXeroId = false;
        
        // A XeroException while reading the xeroid flag leaves isXeroId false, so a key column is
        // then rejected.
        try
        {
          isXeroId = NameEncoder.ToBool(element.GetProperty("other:xeroid"), false);
        }
        catch (XeroException)
        {
        }
        
        bool isKey = element.IsKey();
        string path = element.GetProperty("other:xpath");
        return (!NameEncoder.ContainsText(path, "/", true) && (isKey ? isXeroId : true));
        
      }
      
      protected internal override bool IsOptimizedSchemaMatch(QueryExpression expression)
      {
          XeroCommandBase.SchemaKind kind = XeroCommandBase.ParseSchemaKind(NameEncoder.DefaultIfEmpty(context.GetProperty("Schema"), "Accounting"));
          string name = planItem.GetTerm().GetNode().GetTableName();
          
          // Only the Accounting and Payroll schemas can match, and then only for a table in
          // OptimizedTables. The method only ever sets schemaMatched to true; otherwise it returns
          // whatever value the field already holds.
          if (kind == XeroCommandBase.SchemaKind.Accounting || kind == XeroCommandBase.SchemaKind.Payroll)
          {
              if (NameEncoder.ContainsName(ColumnDescriptor.OptimizedTables, name, true))
              {
                  schemaMatched = true;
              }
          }
          return schemaMatched;    
      }

        /// <summary>
        /// Stays false until LoadOptimizedMetadata reads the UseOptimizedFiltersOnly connection
        /// property.
        /// </summary>
        bool useOptimizedFiltersOnly = false; 

        private SchemaMetadata metadata;
      
        static readonly String[] OptimizedTables = { 
                     "BankTransactions",                 "Contacts",                 "CreditNoteAllocations",
                     "CreditNotes",                      "Invoices",                 "LinkedTransactions",
                     "ManualJournals",                   "OverpaymentAllocations",   "Overpayments",
                     "Payments",                         "PrepaymentAllocations",    "Prepayments",
                     "PurchaseOrders",                   "Quotes",                   "EmployeeBankAccounts",
                     "EmployeePayTemplateDeductions",    "EmployeePayTemplateEarnings","EmployeePayTemplateLeave",
                     "EmployeePayTemplateReimbursements","EmployeePayTemplateSupers","Employees",
                     "LeaveApplications",                "LeaveBalances",            "PayrollCalendars",
                     "PayRuns",                          "SuperFunds",               "Timesheets"
                };

      protected internal override FilterResult LoadOptimizedMetadata(QueryRequest request)
      {

          try
          {
              // Both fields are set before the base call. Any exception is swallowed and leaves
              // the earlier values, which start as false and null.
              this.useOptimizedFiltersOnly = NameEncoder.ToBool(context.GetProperty("UseOptimizedFiltersOnly"), false);
              string schema = NameEncoder.DefaultIfEmpty(context.GetProperty("Schema"), "Accounting");
              this.metadata = XeroMetadata.GetSchemaMetadata(context, (string)null, schema, planItem.GetTerm().GetNode().GetTableName());
          }
          catch (Exception)
          {
          }
          FilterResult result = base.LoadOptimizedMetadata(request);         
          return result;
      }

      protected internal override bool CanOptimizeFilter(QueryExpression expression)
      {
          // Only plain column references are judged here; other expressions go to the base rule.
          // In strict mode, a column without other:optimizedfilter is reported through
          // MarkUnsupported before false is returned. A failed metadata lookup returns false
          // without that report.
          if (expression is PropertyReference)
          {
              PropertyReference property = (PropertyReference)expression;
              bool optimized = false;
              MetadataElement element;
              try
              {
                  element = metadata.GetElement(property.GetName());
                  optimized = NameEncoder.ToBool(element.GetProperty("other:optimizedfilter"), false);
              }
              catch (Exception)
              {
                  return false;
              }
              if (this.useOptimizedFiltersOnly)
              {
                  if (optimized)
                  {
                      return true;
                  }
                  MarkUnsupported(expression);
                  return false;
              }
              return true;              
             
          }
          return base.CanOptimizeFilter(expression);
          
      }
    }
}
