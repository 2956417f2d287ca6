/*
 * Column expression whose value is an attribute of the current row, read either under the name
 * ParameterNameHelper.F returns for the column or under the column's N lowercased. A flag fixed at
 * construction chooses between the two, and UsesMappedName reports that flag. IsNullable always
 * returns true.
 */
using System;

namespace SapConnector
{
    internal sealed class AttributeValueParameter : ColumnExpression
    {
        private bool useMappedName;
        
        public AttributeValueParameter(string name, string dataType, int minArguments, int maxArguments, bool useMappedName) : base(name, dataType, minArguments, maxArguments)
        {
            this.useMappedName = useMappedName;
        }

        public override string ResolveValue(IAttributeRow row, ColumnDefinition column, string[] names, string[] values)
        {
            string attributeName;
            string value;
            if (this.useMappedName)
            {
                attributeName = ParameterNameHelper.F(column);
                value = row.GetAttr(attributeName);
            }
            else
            {
                // The unmapped lookup lowercases column.N, so an N of ABC reads the attribute abc.
                value = row.GetAttr(column.N.ToLower());
            }
            return value;
        }

        public override bool IsNullable()
        {
            bool result = true;
            return result;

        }
        public override bool UsesMappedName()
        {
            bool result = this.useMappedName;
            return result;
        }
    }
}
