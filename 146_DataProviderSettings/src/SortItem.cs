/*
 * Describes one sort entry: the sort expression, its data type, and nullable and descending flags,
 * all fixed at construction. GetColumnName derives a name from the expression: a command node
 * gives its own name, a constant gives its value rendered by ToText with an empty default, and any
 * other expression gives null.
 */
namespace DataProviderSettings
{
    public class SortItem : ICloneableNode
    {
        private readonly EntityLink expression;

        private readonly SqlDataType dataType;

        private readonly bool nullable;

        private readonly bool descending;
        public SortItem(EntityLink expression, SqlDataType dataType, bool nullable, bool descending)
        {
            this.expression = expression;
            this.dataType = dataType;
            this.nullable = nullable;
            this.descending = descending;
        }
        public string GetColumnName()
        {
            string result;
            if (this.expression is CommandNode)
            {
                result = ((CommandNode)this.expression).GetName();
            }
            else
            {
                if (this.expression is ValueExpression)
                {
                    result = ((ValueExpression)this.expression).GetValue().ToText("");
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }
        public SqlDataType GetDataType()
        {
            SqlDataType result = this.dataType;
            return result;
        }
        public EntityLink GetExpression()
        {
            EntityLink result = this.expression;
            return result;
        }
        public bool IsNullable()
        {
            bool result = this.nullable;
            return result;
        }
        public bool IsDescending()
        {
            bool result = this.descending;
            return result;
        }
        public object Clone()
        {
            // The copy shares the same expression object with this item; only the references and
            // flags are copied.
            object copy = new SortItem(this.expression, this.dataType, this.nullable, this.descending);
            return copy;
        }
    }
}
