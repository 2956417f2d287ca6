/*
 * Extends IStreamWriter2 with seven report writes covering named values, names, coded text,
 * counts, blobs and end markers.
 */
namespace QueryRewriting
{
	internal interface IReportWriter : IStreamWriter2
	{
		void WriteReportValue(string name, int code, string value);

		void WriteReportName(string name);

		/// <summary>
		/// WriteReportCode and WriteReportText share one signature.
		/// </summary>
		void WriteReportCode(int code, string text);

		void WriteReportCount(int count);

		void WriteReportBlob(int code, long offset, int length, byte[] data);

		void WriteReportEnd(int code);

		void WriteReportText(int code, string text);
	}
}
