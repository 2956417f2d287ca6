/*
 * Keyed row store initialized with a schema context; rows are read by numbered bucket and branches
 * by index.
 */
namespace QueryRewriting {
	internal interface ITreeNode
	{
		void Initialize(ISchemaContext context);

		void Add(IValueList key, IRowList2 row);

		System.Collections.Generic.ICollection<IRowList2> GetRows(int bucket);

		TreeBranch GetBranch(int index);

		void Clear();
	}
}
