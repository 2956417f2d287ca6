namespace QueryRewriting
{
	/// <summary>
	/// Declares add, remove, current, count and clear operations over IItemList revisions.
	/// </summary>
	internal interface IRevisionStore
	{
		void AddRevision(IItemList revision);

		void RemoveRevision(IItemList revision);

		IItemList GetCurrentRevision();

		int GetRevisionCount();

		void ClearRevisions();
	}
}
