using JiraConnector;


namespace JiraConnector
{
    /// <summary>
    /// Provides functionality for retrieving deleted worklogs.
    /// </summary>
    internal class DeletedWorklogsRequest : nig
    {
        /// <summary>
        /// Indicates that a further page of rows is requested.
        /// </summary>
        private bool hasNextPage;

        /// <summary>
        /// Called before the request is sent.
        /// The method checks if the GETDELETED statement is valid for the entity and if it is reroutes the request.
        /// </summary>
        /// <param name="request">The deleted worklogs request.</param>
        public override void ValidateQuery(OperationRequest request)
        {
            // A value in rows@next means a later page is being fetched, so the statement checks
            // below are skipped.
            this.hasNextPage = !ConnectionStringParser.Kp(request.NT("rows@next"));
            SqlParser parser = (SqlParser)request.Nz("query");
            qZx table = parser.bp();
            if ((table != null) || this.hasNextPage)
            {
                // On the first page a GETDELETED on Worklogs is rewritten to select Ids from
                // WorklogDeleted.
                if (!this.hasNextPage && ConnectionStringParser.tQ(table.m(), "Worklogs"))
                {
                    l = SqlParser.rI("SELECT Id FROM WorklogDeleted");
                    request.IP("query", l);
                }
                else if (!this.hasNextPage)
                {
                    // On the first page any other entity is rejected; error code 393217 is shared
                    // with the check below.
                    throw JiraErrors.CreateError(393217, "The \"{0}\" operation is not supported for the \"{1}\" entity!", new object[]
                    {
                    "GETDELETED",
                    table.m()
                    });
                }
                base.ValidateQuery(request);
                return;
            }

            // Reached when the statement names no table and no further page is pending.
            throw JiraErrors.CreateError(393217, "This operation is allowed only for GETDELETED statements.", new object[0]);
        }

        public override void AddDeletedWorklogStep()
        {
            K(new IssueSelectOperation(), dhg, this, null);
        }

        public override void ResetState()
        {

        }

        /// <summary>
        /// Marks the Id column as the key of the deleted rows.
        /// </summary>
        /// <param name="row">The data row.</param>
        public override void SetDeleteByColumns(ResultRow row)
        {
            // Rows are deleted by their Id column, the only column the rewritten query selects.
            row.Iz("DELETEBY", "Id");
            base.SetDeleteByColumns(row);
        }
    }
}
