namespace ConnectionProperties
{
	interface IRangeSetter
	{
		void SetRange(int start, int end);
    }
}
