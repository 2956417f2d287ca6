/*
 * Lists the datasets of the DataProjectId project. VX checks the project id through N and builds a
 * datasets path from all, maxResults and, on the branch where Uv.QK(pageToken) is false,
 * pageToken. It sends the path through o and passes the response, with mappings for kind, etag and
 * nextPageToken, to reader.D over /json/datasets. A 404 ends VX with no output, and any other lj
 * failure is rethrown.
 */
namespace dbo220V 
{
    internal class aoC : aoF, dl
    {
        public aoC()
        {
        }
        public string uT ()
        {
            string result = "";
            return result;
        }
        public void VX (kqR meta)
        {
            // dzd must be set first because N and o both read it.
            dzd = meta;
            N ();
            string projectId = Uv.Cs(dzd.ee("DataProjectId"), "");
            bool all = Uv.Cj(meta.ee("all"), true);
            string pageToken = Uv.Cs(dzd.ee("pageToken"), "");
            string maxResults = Uv.Cs(dzd.ee("maxResults"), "1000");
            kop url = new kop().nC(Uv.oQ(projectId)).nC("/datasets?all=").nC(all ? "True" : "False").nC("&maxResults=").nC(Uv.oQ(maxResults));
            bool noPageToken = Uv.QK(pageToken);
            if (!noPageToken)
            {
                url.nC("&pageToken=").nC(Uv.oQ(pageToken));
            }
            aw request = this.o(url.ToString(), null);
            kt http = new kt(request);
            kZ handler = new kZ ();
            string response = "";
            try
            {
                response = handler.X(http);
            }
            catch (lj )
            {
                // Only status 404 takes the early return; the finally block still runs http.y() on
                // that path.
                bool notFound = !(http.c() == 404);
                if (!notFound)
                {
                    return;
                }
                throw;
            }
            finally
            {
                http.y();
            }
            av reader = new av(dzd);
            koC mappings = new koC();
            mappings.M("/json/kind", "List_Kind");
            mappings.M("/json/etag", "List_Etag");
            mappings.M("/json/nextPageToken", "List_NextPageToken");
            reader.D(response, mappings, "/json/datasets", true);
        }
    }
}
