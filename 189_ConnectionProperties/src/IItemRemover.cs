namespace ConnectionProperties
{
	interface IItemRemover
	{
		void Remove(int index);
    }
}
