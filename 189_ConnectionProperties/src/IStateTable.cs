namespace ConnectionProperties
{
	interface IStateTable
	{
		void Init();

		ElementList<IStringList> GetStates();
    }
}
