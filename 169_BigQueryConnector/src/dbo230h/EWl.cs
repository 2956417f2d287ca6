/*
 * Mx checks a connection: it throws PP when aa.SZ holds for OAuthAccessToken, sets
 * PerformConnectionTest to "true" in ekq, and then makes one listing call whose scope depends on
 * which ids are configured.
 */
namespace dbo230h
{
    /// <summary>
    /// Summary description for GoogleBigQueryConnection.
    /// </summary>
    internal class EWl : Exu
    {
        protected internal override void Mx()
        {
            string projectId;
            string datasetId;
            if (aa.SZ(this.ekq.Ca("OAuthAccessToken")))
            {
                throw new PP("GoogleBigQueryTestConnection", "You must specify the OAuthAccessToken to connect to Google Big Query.");
            }
            projectId = this.ekq.Ca("DataProjectId");
            datasetId = this.ekq.Ca("DatasetId");
            this.ekq.nD("PerformConnectionTest", "true");
            // With both a project and a dataset set, Exu.E runs for tables and views; with only a
            // project set, Exu.P runs; otherwise Exu.N runs with no ids.
            if (!aa.SZ(projectId) && !aa.SZ(datasetId))
            {
                Exu.E(this.ekp, this.ekq, projectId, datasetId, true, true);
            }
            else if (!aa.SZ(projectId))
            {
                Exu.P(this.ekp, this.ekq, projectId);
            }
            else
            {
                Exu.N(this.ekp, this.ekq);
            }
        }
    }
}
