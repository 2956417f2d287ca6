namespace ConnectionProperties
{
	interface IItemOwner
	{
		void Attach(ExecutionInfo info);

		void SetBinding(BindingInfo binding);

		string GetName();
	}
}
