namespace App.Counters {
	// Flushes all documents from a bucket
	internal class FlushBucketCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = "<rsb:info><rsb:input name='name' desc='' /><rsb:output name='success' desc='' /></rsb:info>"; 
			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("FlushBucket", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("name");
			// The flush request has no body; it only works on buckets where flushing is enabled on
			// the server.
			string url = "/pools/default/buckets/" + KeywordValidator.jd(bucket) + "/controller/doFlush";
			// Success is reported once the request returns, not after the flush completes.
			SendRequest("POST", url, null, null, es);

			// Pushes success rows on query success
			rc.ba("success", "true");
			rc.Te();
		}
	}
}
