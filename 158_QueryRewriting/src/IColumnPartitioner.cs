namespace QueryRewriting {
	/// <summary>
	/// Turns one ColumnGroup into a ValueList of groups, using an index and a context.
	/// </summary>
	internal interface IColumnPartitioner
	{
		ValueList<ColumnGroup> Partition(ColumnGroup group, IndexDescriptor index, IExecutionContext context);
	}
}
