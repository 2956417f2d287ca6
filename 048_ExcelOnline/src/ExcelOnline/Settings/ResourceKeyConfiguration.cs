/*
 * Sets SiteId as the key for drives and DriveId for workbooks.
 */
namespace ExcelOnline.Settings
{
	internal class ResourceKeyConfiguration : KeyMapBase
	{
		public override void ConfigureKeyMap()
		{
			this.p.n("drives", new string[]
			{
				"SiteId"
			});
			this.p.n("workbooks", new string[]
			{
				"DriveId"
			});
		}
	}
}
