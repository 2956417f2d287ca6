using cao220y;


namespace cao220y {
	//Delete entity
	internal class AzureTablesDelete : Cuh, tGa {

		//passes the the parameters to the client.
		public void bG(sns execData) {

		//set inputs
		this.k(execData);
		this.t = true;

		//use json format
		this.fep = "json";

		//get version
		var versionHeader = AzureTablesRequest.GetMethodVersion(execData);

		//build request url
		AzureTablesRequest.SetCredentials(this.fej, this.q, null, "GET", versionHeader);
		// GET is only the starting method; SetCredentials switches to DELETE when the query
		// carries delete keys.
		B(execData);
		}
	}

}
