namespace App.Counters {
	// Deletes a scope from a bucket
	internal class DeleteScopeCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = "";

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("DeleteScope", "bucket");
			RequireSetting("DeleteScope", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("bucket");
			string name = rc.YG("name");
			// Bucket and scope names are escaped as path segments.
			string url = "/pools/default/buckets/" + KeywordValidator.jd(bucket) + "/scopes/" + KeywordValidator.jd(name);
			// Success is reported as soon as the request returns, without checking that the scope
			// is gone.
			SendRequest("DELETE", url, null, null, es);

			// Pushes success rows on query success
			rc.ba("success", "true");
			rc.Te();
		}
	}
}
