/*
 * Accepts a next-page token object and TextHolder warnings.
 */
namespace QueryRewriting {
	internal interface IHashSink
	{
		void ApplyNextPageToken(object token);

		void OnWarning(TextHolder warning);
	}
}
