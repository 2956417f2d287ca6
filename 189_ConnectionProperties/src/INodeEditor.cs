namespace ConnectionProperties
{
	/// <summary>
	/// Implementers also supply every member of IParent and ValueFlags.
	/// </summary>
	interface INodeEditor : IParent, ValueFlags
	{
		ElementList<IParent> FilterParents(ElementList<IParent> parents);
		IValueNode CombineRows(IRowValue left, IRowValue right, int mode);
		void InsertRow(IRowValue row, int index);
		ElementList<IRowValue> GetRows(IBinder binder);
		void SetMode(int mode);
		bool IsModified();
	}
}
