/*
 * Adds expansions to the shared drive query builder: GetExpansions links drive rows to SharePoint
 * sites and workbook rows to drives according to configuration, and PrepareQuery handles the
 * "PersonalDriveId" setting before handing off to the base class.
 */
namespace ExcelOnline.Settings
{
    internal class DriveExpansionBuilder : DriveQueryBuilderBase
    {
        public DriveExpansionBuilder(IDataProvider provider, DataSourceBase dataSource) : base(provider, dataSource) { }

        public override Result PrepareQuery(Handle handle, Options options, int index)
        {
            ConnectionSettings settings = ConfigReader.OP();
            Result result;
            bool noPersonalDrive = settings.IZ("PersonalDriveId") == null;
            // BT is called only when IZ returns a non-null value for "PersonalDriveId".
            if(!noPersonalDrive)
            {
                settings.BT("PersonalDriveId");
            }
            // Preparation always reaches the base class, whether or not BT ran.
            result = base.PrepareQuery(handle, options, index);
            return result;
        }

        public override IssueList<DriveQueryBuilderBase.Expansion> GetExpansions(string table)
        {
            IssueList<DriveQueryBuilderBase.Expansion> expansions = new IssueList<DriveQueryBuilderBase.Expansion>();

            bool includeSites = ValueHelper.IP(ConfigReader.DQ("IncludeSharePointSites"), false);
            IssueList<DriveQueryBuilderBase.Expansion> list;
            // Passing false to IP means the sites expansion stays off unless the setting says
            // otherwise.
            bool skip = !includeSites || !ValueHelper.Iv(table, "Drives");
            if (!skip)
            {
                expansions.Add(new DriveQueryBuilderBase.Expansion("SiteId", "SharePointSites", "Id"));
            }

            // All three checks must pass. If no check passes, an empty list is returned.
            skip = !ValueHelper.Iv(table, "Workbooks") || !ValueHelper.kV(ConfigReader.DQ("Drive")) || !ValueHelper.kV(ConfigReader.DQ("User"));
            if (!skip)
            {
                expansions.Add(new DriveQueryBuilderBase.Expansion("DriveId", "Drives", "Id"));
            }

            list = expansions;
            return list;
        }
    }
}
