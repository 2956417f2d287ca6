/*
 * Builds one paged request for a project's dataset list against the BigQuery v2 REST API,
 * authorised with the connection's bearer token. It passes the JSON reply to a parser, together
 * with the /json/datasets path and a map from top-level paths to column names. A 404 reply ends
 * the call quietly with nothing parsed.
 */
namespace dbo200c
{
	/// <summary>
	/// Lists the datasets of a BigQuery project.
	/// </summary>
	/// <include file='Ops.xml' path='class[@name="THP"]/summary'/>
	#pragma warning disable 109
	/// <include file='Ops.xml' path='o[@name="THP" and @scope="public"]/field[@name="_000"]/*'/>	
	internal class THP : THB , Jq {
		#pragma warning restore 109

		/// <include file='Ops.xml' path='o[@name="THP" and @scope="public"]/method[@name="_0025(SILI)"]/*'/>
		public string PV(){
			string result  = "";
			return result;}

		/// <include file='Ops.xml' path='o[@name="THP" and @scope="public"]/method[@name="_0032(I"]/*'/>
		public void PP(fIf connection){
			eft = connection;
			// Both checks throw before any request is built if the access token or project id is
			// empty.
			y();
			S();
			string projectId = DZ.tE(eft.Kj("ProjectId"),"");
			bool all = DZ.th(connection.Kj("all"),true);
			string pageToken = DZ.tE(eft.Kj("pageToken"),"");
			// Unset options fall back to all=True and 1000 results, with no page token.
			string maxResults = DZ.tE(eft.Kj("maxResults"),"1000");
			fJk url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId)).ii("/datasets?all=").ii(all ? "True" : "False").ii("&maxResults=").ii(DZ.Kz(maxResults));
			if(!DZ.Kn(pageToken)){
				url.ii("&pageToken=").ii(DZ.Kz(pageToken));
			}
			string accessToken = DZ.tE(eft.Kj("OAuthAccessToken"),"");
			TN request = new TN(eft.il());
			request.Qu(url.ToString());
			request.LL("Bearer " + accessToken);
			fw transfer = new fw(request);
			fZ reader = new fZ();
			string response = "";
			try{
			response = reader.y(transfer);
			} catch (Bu error){
				// Only a 404 status is absorbed; any other failure is rethrown.
				if(!(transfer.S() == 404)){
					throw error;
				}
				return;
			} finally {
				// This finally step runs on success, on the 404 return and on rethrow alike.
				transfer.k();}
			Te parser = new Te(eft);
			fwY columns = new fwY();
			columns.v("/json/kind","List_Kind");
			columns.v("/json/etag","List_Etag");
			columns.v("/json/nextPageToken","List_NextPageToken");
			parser.c(response,columns,"/json/datasets",true);
		}

		/// <include file='Ops.xml' path='o[@name="THP" and @scope="public"]/method[@name="CalledDynamically(III"]/*'/>
		public THP(){
		}
	}
}
