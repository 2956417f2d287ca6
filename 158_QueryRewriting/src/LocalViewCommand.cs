/*
 * Handles local view statements. Under passthrough it labels the statement CREATE, ALTER or DROP
 * LOCAL VIEW according to which query part is present, and raises a check through Y with that
 * label. Execution goes straight through nZ and VQ on the statement factory, with no
 * CreatePreparedStatement call and no cache reset.
 */
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class LocalViewCommand : QueryCommandBase
    {
        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled)
            {
                // The label stays Unknown when no part matches, including a dj() statement whose
                // GetColumnNames does not match LOCAL VIEW under nk.
                string text = "Unknown";
                if (this.CurrentQuery.x() != null)
                {
                    text = "CREATE LOCAL VIEW";
                }
                else
                {
                    if (this.CurrentQuery.WY() != null)
                    {
                        text = "ALTER LOCAL VIEW";
                    }
                    else
                    {
                        if (this.CurrentQuery.dj() != null)
                        {
                            CreateTableStatement2 dropStatement = this.CurrentQuery.dj();
                            if (StringUtil.nk(dropStatement.GetColumnNames(), "LOCAL VIEW"))
                            {
                                text = "DROP LOCAL VIEW";
                            }
                        }
                    }
                }
                this.ActiveConnection.Y(TraceOptions.FilterHiddenPropertiesFlag, text);
            }
        }

        public override DataReaderWrapper CreateStatement()
        {
            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
            IDataSource dataSource = this.GetStatementFactory();
            this.CurrentStatement = dataSource.nZ(options);
            DataReaderWrapper result = dataSource.VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
            return result;
        }
    }
}
