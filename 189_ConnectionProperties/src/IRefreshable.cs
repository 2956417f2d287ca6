namespace ConnectionProperties
{
	interface IRefreshable
	{
		void Refresh(bool force);

		void Reset();

		ElementList<IStringList> GetStates();
    }
}
