namespace ConnectionProperties
{
	interface IStreamCounter
	{
		void Begin();

		void End();

		long Count(); 
    }
}
