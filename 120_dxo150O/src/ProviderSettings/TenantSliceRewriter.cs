/*
 * Narrows a cloned query to one slice. A comparison on the configured column is replaced by column
 * = sliceValue as a string constant when it uses = against a non-null value, or IN against a list
 * of only non-null values. Every other expression is left to the base rewriter. TableDescriptor
 * creates one instance per slice value or TenantId value and applies each to a separate copy of
 * the request.
 */
using System;
using System.Data;
namespace ProviderSettings
{
    using System;
    
    sealed class TenantSliceRewriter : ExpressionRewriter
    {
        private String columnName, sliceValue;

        public TenantSliceRewriter(String column, String value)
        {
            columnName = column;
            this.sliceValue = value;
        }

        protected override ExpressionResult RewriteTenantFilter(ExpressionResult expression)
        {
          if (expression is ComparisonExpression)
          {
            ComparisonExpression comparison = (ComparisonExpression)expression;
            ComparisonOperator op = comparison.GetOperator();
            bool matches = false;
            // For =, the property may be on either side, and the other side must give a non-null
            // value. Example: with column TenantId and sliceValue "a", TenantId = 'x' becomes
            // TenantId = 'a'.
            if ((op == (ComparisonOperator.Equal)))
            {
              if (comparison.GetLeft() is PropertyReference)
              {
                FilterValue filterValue = comparison.GetRight().GetValue();
                if (filterValue != null && filterValue.GetKind() != (FilterValueKind.Null))
                {
                  string name = ((PropertyReference)comparison.GetLeft()).GetName();
                  matches = NameEncoder.EqualsIgnoreCase(name, columnName);
                }
              }
              else if (comparison.GetRight() is PropertyReference)
              {
                FilterValue filterValue = comparison.GetLeft().GetValue();
                if (filterValue != null && filterValue.GetKind() != (FilterValueKind.Null))
                {
                  string name = ((PropertyReference)comparison.GetRight()).GetName();
                  matches = NameEncoder.EqualsIgnoreCase(name, columnName);
                }
              }
            }
            else if (op == ComparisonOperator.In)
            {
              // For IN, the property must be on the left and an explicit list on the right. A
              // single NULL or value-less item blocks the rewrite. Example: TenantId IN ('a','b')
              // with sliceValue "b" becomes TenantId = 'b'.
              if (comparison.GetLeft() is PropertyReference && comparison.GetRight() is InListExpression)
              {
                bool allValues = true;
                InListExpression list = (InListExpression)comparison.GetRight();
                foreach (QueryExpression listItem in list.GetItems())
                {
                  FilterValue filterValue = listItem.GetValue();
                  if (filterValue == null || filterValue.GetKind() == (FilterValueKind.Null))
                  {
                    allValues = false;
                    break;
                  }
                }
                if (allValues)
                {
                  string name = ((PropertyReference)comparison.GetLeft()).GetName();
                  matches = NameEncoder.EqualsIgnoreCase(name, columnName);
                }
              }
            }
            if (matches)
            {
              // The replacement is always a string constant, whatever type the original value had.
              return new ComparisonExpression((QueryExpression)new PropertyReference(columnName), ComparisonOperator.Equal, (QueryExpression)new ConstantExpression(FilterValueKind.String, this.sliceValue));
            }
          }
          return base.RewriteTenantFilter(expression);
        }
    }
    
}
