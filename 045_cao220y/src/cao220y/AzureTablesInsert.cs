using cao220y;


namespace cao220y {
	//Insert entity
	internal class AzureTablesInsert : Cum, tGa {

		//passes the the parameters to the client.
		public void bG(sns execData) {

		//set inputs
		this.k(execData);

		//use json format
		this.fep = "json";

		//get version
		var versionHeader = AzureTablesRequest.GetMethodVersion(execData);

		//build request url
		AzureTablesRequest.SetCredentials(this.fej, this.q, null, "GET", versionHeader);

		//run query and build results
		S(execData);
		}
	}

}
