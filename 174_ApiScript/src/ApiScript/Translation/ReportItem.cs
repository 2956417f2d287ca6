/*
 * Turns a report entry into text via ReportFormatter at its depth.
 */
namespace ApiScript.Translation
{
	internal class ReportItem : ReportBase
	{
		/// <summary>
		/// Defaults to one until a caller sets it.
		/// </summary>
		internal int Depth = 1;

		internal ReportItem()
		{
		}

		public override string ToString()
		{
			ReportFormatter d = new ReportFormatter(this, Depth);
			string e = d.ToString();
			return e;
		}
	}
}
