/*
 * Public source that returns objects, with an availability check.
 */
namespace QueryRewriting {
	public interface IStreamSource
	{
		object Read();

		bool IsAvailable();
	}
}
