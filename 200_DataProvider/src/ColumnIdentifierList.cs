/*
 * Holds ParameterDescriptor entries in a DescriptorList that starts from an empty array, and
 * supplies their sort order and the field that each name part reads.
 */
namespace DataProvider
{
	internal class ColumnIdentifierList : DescriptorList<ParameterDescriptor>
	{
		public ColumnIdentifierList() : base(new ParameterDescriptor[0])
		{
		}
		
		public ParameterDescriptor[] ToArray()
		{
			return this.p.ToArray();
		}
		
		/// <summary>
		/// Nulls sort before any descriptor. Otherwise the alias, description, category and label
		/// are compared through m in that order, and the first nonzero result decides.
		/// </summary>
		public override int Compare(ParameterDescriptor first, ParameterDescriptor second)
		{
			if (first == null)
			{
				return second == null ? 0 : -1;
			}
			if (second == null)
			{
				return 1;
			}
			int order = this.m(first.GetAlias(), second.GetAlias());
			if (order != 0)
			{
				return order;
			}
			order = this.m(first.GetDescription(), second.GetDescription());
			if (order != 0)
			{
				return order;
			}
			order = this.m(first.GetCategory(), second.GetCategory());
			if (order != 0)
			{
				return order;
			}
			return this.m(first.GetLabel(), second.GetLabel());
		}
		
		/// <summary>
		/// CatalogName, SchemaName, TableName and ColumnName read the alias, description, category
		/// and label in turn; any other part falls back to the category.
		/// </summary>
		protected internal override string SelectNamePart(ParameterDescriptor descriptor, string part)
		{
			if (StringUtil.tA("CatalogName", part))
			{
				return descriptor.GetAlias();
			}
			if (StringUtil.tA("SchemaName", part))
			{
				return descriptor.GetDescription();
			}
			if (StringUtil.tA("TableName", part))
			{
				return descriptor.GetCategory();
			}
			if (StringUtil.tA("ColumnName", part))
			{
				return descriptor.GetLabel();
			}
			return descriptor.GetCategory();
		}
		
		protected internal override string GetNullKey(ParameterDescriptor descriptor)
		{
			return null;
		}
	}
}
