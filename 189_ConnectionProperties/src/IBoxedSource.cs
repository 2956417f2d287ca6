namespace ConnectionProperties
{
	public interface IBoxedSource
	{
		object GetBoxed();

		bool HasValue();
    }
}
