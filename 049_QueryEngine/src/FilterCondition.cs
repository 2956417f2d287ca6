/*
 * Holds one filter condition: a name, a string value, an operator, the target column's metadata
 * and a data type, each behind a get/set pair. The operator starts as AtomKind.None. No
 * constructor sets the data type, so it is set only through SetDataType.
 */
using System;
using dlb211e;
namespace QueryEngine{
	internal class FilterCondition
	{
		private ColumnMetadata target;
		
		private String name;
		
		private String value;
		
		private QueryField dataType;
		
		private AtomKind op = AtomKind.None;
		
		private TypedList<String> values = null;
		public FilterCondition()
		{
		}
		public FilterCondition(String l, String l1)
		{
			name = l;
			value = l1;
		}
		/// <summary>
		/// TryAddCondition builds conditions with this form: name, value, operator, then the column
		/// they apply to.
		/// </summary>
		public FilterCondition(String l, String l1, AtomKind D, ColumnMetadata z)
		{
			name = l;
			op = D;
			value = l1;
			target = z;
		}
		public ColumnMetadata GetTarget()
		{
			return target;
		}
		public void SetTarget(ColumnMetadata v_VA)
		{
			target = v_VA;
		}
		public String GetName()
		{
			return name;
		}
		public void SetName(String v_WA)
		{
			name = v_WA;
		}
		public AtomKind GetOperator()
		{
			return op;
		}
		public void SetOperator(AtomKind v_YA)
		{
			op = v_YA;
		}
		public String GetValue()
		{
			return value;
		}
		public void SetValue(String v_ZA)
		{
			value = v_ZA;
		}
		public QueryField GetDataType()
		{
			return dataType;
		}
        public void SetDataType(QueryField v_ZA)
        {
            dataType = v_ZA;
        }
	}
}
