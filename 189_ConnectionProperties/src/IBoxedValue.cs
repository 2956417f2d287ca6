namespace ConnectionProperties
{
	interface IBoxedValue
	{
		object Unbox();

		void Box(object value);
    }
}
