/*
 * Turns a report into text through a ReportFormatter, using its own Level.
 */
namespace Archiving
{
	internal class LevelReport : ReportBase
	{
		internal int Level = 1;

		internal LevelReport()
		{
		}

		public override string ToString()
		{
			// A new formatter takes the current Level on every call.
			ReportFormatter formatter = new ReportFormatter(this, Level);
			string text = formatter.ToString();
			return text;
		}
	}
}
