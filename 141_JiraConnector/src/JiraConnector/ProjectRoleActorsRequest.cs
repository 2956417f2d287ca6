using JiraConnector;


namespace JiraConnector
{
    /// <summary>
    /// Allows getting users based on role.
    /// </summary>
    internal class ProjectRoleActorsRequest : JiraOperationBase
    {
        /// <summary>
        /// Indicates that the records are passed on to the base class.
        /// </summary>
        private bool passRecords;

        /// <summary>
        /// Called before sending the request.
        /// </summary>
        public override void RunCore()
        {
            ((JiraRequestBase)this).e.t();
            ((JiraRequestBase)this).Q = ((JiraRequestBase)this).X + ((JiraRequestBase)this).e.p();
            dhg.Iz("postdata", BuildRequestBody(((JqlSearchBuilder)((JiraRequestBase)this).e).Rows, this.v, false, o));
            this.IsDone = true;
            // Rows are passed to the base class only when the target is neither RoleActors nor
            // ProjectRoleActors.
            this.passRecords = !ConnectionStringParser.Un(new string[] { "RoleActors", "ProjectRoleActors" }, this.v, true);
        }
        public override void FinishRecord(ResultRow row)
        {
            if (this.passRecords)
            {
                base.FinishRecord(row);
            }
        }
    }
}
