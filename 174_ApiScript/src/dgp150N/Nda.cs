/*
 * Describes and runs an update request. cq returns an rsb:info descriptor of the accepted inputs
 * and their defaults, with shared parts added by NxJ.J and NxJ.x. Yb reads those inputs and logs
 * them with r. It then parses the document and selector texts into NxC objects, opens a connection
 * via s and hands everything to an NBW client. The client's upsert and multiupdate options are set
 * before the p call.
 */
namespace dgp150N
{
	/// <summary>
	/// Execute update.
	/// </summary>
	internal class Nda : NxJ, CW
	{
		/// <summary>
		/// Parameters, return values.
		/// </summary>
		/// <returns>string</returns>
		public string cq()
        {
            string requestData =
            "<rsb:info desc='Executes an update against the database.'>" +

            // Connection params.
              "<input name='server' desc='The server address' required='true'"
            + " default='127.0.0.1' />"
            + "<input name='port' desc='The server port' default='27017' />"
            + "<input name='timeout' desc='TBD.' default='30' />"
            + "<input name='user' desc='The username for authentication' />"
            + "<input name='password' desc='The password for authentication' />"
            + "<input name='database' desc='The database name' required='true' />"
            + "<input name='collection' desc='The collection name.' required='true' />"
            + "<input name='document' desc='The update document.' required='true' />"
            // Common params.
            + NxJ.J("Update", "required='true'")

            // Down the line params.
            + "<input name='upsert' desc='If set \"true\", the data"
            + " will insert the supplied document into the collection"
            + " if no matching document is found.' default='false' />"
            + "<input name='multiupdate' desc='If set \"true\""
            + " the data will update all matching documents in the collection,"
            + " otherwise only updates the first matching document.' default='false' />"
            + NxJ.x("Update")
            // Trailing.
            + "</rsb:info>";
            return requestData;
        }

		/// <summary>
		/// Implementation.
		/// </summary>
		/// <param name="input"></param>
		public void Yb(NaF input)
        {
            this.B(input);

            string database = input.gK("database");
            string authDatabase = input.gK("authdatabase");
            string catalog = input.gK("mongodbcatalog");
            string collection = input.gK("collection");
            string document = input.gK("document");
            string selector = input.gK("selector");
            // NxJ.F reads both flags, with false as the fallback when the input is absent.
            bool upsert = NxJ.F(input, "upsert", false);
            bool multiUpdate = NxJ.F(input, "multiupdate", false);

            this.r("operation: update");
            this.r("database: " + database);
            this.r("collection: " + collection);
            this.r("document: " + document);
            this.r("selector: " + selector);
            this.r("upsert: " + upsert);
            this.r("multiupdate: " + multiUpdate);

            this.y();

            NxC documentDoc = null;
            NxC selectorDoc = null;

            // Document and selector are parsed in separate try blocks. A parse failure is then
            // passed to h with the NBI code of the input that failed: t for the document, e for
            // the selector.
            try
            {
                documentDoc = NxC.p(document);
            }
            catch (NaQ ex)
            {
                this.h(ex, NBI.t);
            }
            try
            {
                selectorDoc = NxC.p(selector);
            }
            catch (NaQ ex)
            {
                this.h(ex, NBI.e);
            }

            NBJ connection = this.s(input);

            NBW client = new NBW(connection);
            // The options are set on the client before p, the call that receives the database
            // names, the collection and both parsed documents.
            client.i("upsert", upsert);
            client.i("multiupdate", multiUpdate);
            client.p(database, authDatabase, catalog, collection, documentDoc, selectorDoc);
            // e is called with true only after p has returned.
            this.e(input, true);
        }
	}
}
