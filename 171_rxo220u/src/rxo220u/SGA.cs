/*
 * Lists the stored versions of one file in a document library. HQ keeps the context in a field and
 * builds a SuX client around itself. Unless pO.S() returns true, it reads the library and file
 * inputs, asks the client for the file's versions through Qv and writes one output row per version
 * index. Each row carries the version's comments, author, date, size and URL, plus the file and
 * library names that were requested.
 */
using cefs;
using System;

namespace rxo220u
{
    internal class SGA : fV, SRG
    {

        private cef context;

        public void HQ(cef context)
        {
            this.context = context;
            SuX client = new SuX(this);
            SuB.G(context, client);
            string library;
            string file;
            // A true pO.S() result throws the GAE-platform error before the library, the file or
            // any version is requested.
            bool flag = !pO.S();
            if (!flag)
            {
                throw SGd.R("SharePoint Exception", "This operation is not supported in the GAE platform.", new object[0]);
            }
            // pO.Qf receives the library input with "Shared Documents" as its second argument, and
            // its result is what QO receives.
            library = pO.Qf(context.kc("library"), "Shared Documents");
            SuB.n("file", context);
            client.QO(library);
            file = context.kc("file");
            try
            {
                client.Qv(file);
                SuB.q(context, client);
                // A row is written for each index from 0 up to client.R(). Both id and version
                // come from client.f(index), so those two columns hold the same value.
                for (int index = 0; index < client.R(); index++)
                {
                    context.aa("comments", client.b(index));
                    context.aa("createby", client.G(index));
                    context.aa("date", client.O(index));
                    context.aa("size", string.Concat(client.w(index)));
                    context.aa("url", client.E(index));
                    context.aa("version", client.f(index));
                    context.aa("file", file);
                    context.aa("library", library);
                    context.aa("id", client.f(index));
                    context.aN(file + " version: " + client.f(index), null);
                }
            }
            catch (Exception error)
            {
                // An exception from Qv, SuB.q or the row loop goes first to SuB.m with the client
                // and then to SuB.p. It is not rethrown here.
                SuB.m(context, client, error);
                SuB.p(context, error);
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void W(string name, string value, string type, string url, string title, string text, string version, bool flag)
        {
        }

        public void M(string name, string value, string url, long size, string version, string text)
        {
        }
    }

}
