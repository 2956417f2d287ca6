/*
 * Creates the DatasetId dataset in the DataProjectId project. VX checks both ids through N and j,
 * builds a JSON body with an optional location, a fixed description and a datasetReference, and
 * POSTs it to the project's datasets path obtained from o. On success, or when the dataset already
 * exists, it writes Success as True to meta.
 */
namespace dbo220V 
{
    internal class aoH : aoF, dl
    {
        public aoH()
        {
        }
        public string uT ()
        {
            string result = "";
            return result;
        }
        public void VX (kqR meta)
        {
            dzd = meta;
            N ();
            j ();
            string projectId = Uv.Cs(dzd.ee("DataProjectId"), "");
            string datasetId = Uv.Cs(dzd.ee("DatasetId"), "");
            string region = Uv.Cs(dzd.ee("Region"), "");
            ane body = new ane();
            body.w();
            bool noRegion = Uv.QK(region);
            if (!noRegion)
            {
                body.o("location").y(region);
            }
            body.o("description").y("EvdeFen Temporary Table Dataset").o("datasetReference").w().o("datasetId").y(datasetId);
            body.f();
            aw request = this.o(Uv.oQ(projectId) + "/datasets", "application/json");
            kt http = new kt(request);
            http.M(body.ToString());
            kZ handler = new kZ ();
            try
            {
                http.k(handler, "POST");
            }
            catch (lj )
            {
                // A 409 status is swallowed so an existing dataset still reaches the Success row;
                // any other failure is rethrown after http.y() runs.
                bool alreadyExists = http.c() == 409;
                if (!alreadyExists)
                {
                    throw;
                }
            }
            finally
            {
                http.y();
            }
            meta.WR("Success", "True");
            meta.gQ();
        }
    }
}
