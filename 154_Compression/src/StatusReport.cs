/*
 * A report that builds its string form by passing itself and its Severity to ReportText.
 */
namespace Compression
{
	using  Compression;

	internal class StatusReport : ReportBase
	{

		/// <summary>
		/// Starts at 1 and is read on each ToString call.
		/// </summary>
		internal int Severity = 1;
	internal StatusReport() : base()
	{
	}

		public override string ToString()
		{
		ReportText d = new ReportText(this, Severity);
		string p;
		p = d.ToString();
		return(p);
	}
	}
}
