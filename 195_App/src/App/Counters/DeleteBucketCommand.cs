namespace App.Counters {
	// Deletes a bucket
	internal class DeleteBucketCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = "";

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("DeleteBucket", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("name");
			// The bucket name is escaped as a path segment.
			string url = "/pools/default/buckets/" + KeywordValidator.jd(bucket);
			// Success is reported without waiting for the deletion to finish.
			SendRequest("DELETE", url, null, null, es);

			// Pushes success rows on query success
			rc.ba("success", "true");
			rc.Te();
		}
	}
}
