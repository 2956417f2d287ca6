namespace ConnectionProperties
{
	interface IAccessor
	{
		void SetOwner(string owner);

		void SetEnabled(ExecutionInfo info, bool enabled);

		AccessorEntry GetAccessor(ExecutionInfo info);
    }
}
