/*
 * Same two SetStatus overloads as IStatusSink.
 */
namespace DataProvider
{
	internal interface IStatusWriter
	{
		void SetStatus(int code, string text);
		void SetStatus(int code);
	}
}
