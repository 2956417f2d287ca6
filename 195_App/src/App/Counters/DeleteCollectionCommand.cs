namespace App.Counters {
	// Deletes a collection from a bucket scope
	internal class DeleteCollectionCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = "";

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("DeleteCollection", "bucket");
			RequireSetting("DeleteCollection", "scope");
			RequireSetting("DeleteCollection", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("bucket");
			string scope = rc.YG("scope");
			string name = rc.YG("name");

			// Each path segment is escaped so names with special characters form a valid URL.
			string url = "/pools/default/buckets/"
                    + KeywordValidator.jd(bucket)
                    + "/scopes/"
                    + KeywordValidator.jd(scope)
                    + "/collections/"
                    + KeywordValidator.jd(name);

			// Unlike the create commands, this does not wait until the collection is gone.
			SendRequest("DELETE", url, null, null, es);

			// Pushes success rows on query success
			rc.ba("success", "true");
			rc.Te();
		}
	}
}
