namespace ConnectionProperties
{
	interface ICounter
	{
		void Increment(string name, int amount);
    }
}
