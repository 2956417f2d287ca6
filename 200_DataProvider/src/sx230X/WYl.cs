using System;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Sets the access control list of an object in an S3 bucket.
	/// </summary>
	internal class WYl : Top, sp, ExZ {

		private Eov schema;

		#region IStandardOperation Members

		/// <summary>
		/// See interface.
		/// </summary>
		public string xJ() {
			string result = null;

			return result;
		}
		
		/// <summary>
		/// See interface.
		/// </summary>
		public void yK(dKl operation) {

			this.FR(operation);

			this.schema = pp.k(operation, N.MA("operationName"));

			ValidateParameters();

			string acl = N.MA("AccessControlPolicy");

			var requestHeaders = GetRequestHeaders();

      dka.xg(BuildUrl(operation));
			dka.YI("application/xml");

			dka.a("put");
      requestHeaders.yJ("Content-Type", "application/xml");

      N.BO("AwsMethod", "put");
      N.BO("object", N.MA("key"));

			if (!Ba.ik(acl)) {
        dka.k(acl);
        N.BO("Payload", acl);
			}

			EoZ<BU> iArgs = new EoZ<BU>();

			string versionID = N.MA("VersionId");
			if (!Ba.ik(versionID)) {
				iArgs.Add(new BU("versionId", versionID));
      }

      WYE.s(k, N, "acl", iArgs, requestHeaders);


			P(dkc, N, this, dka);

      operation.GO().Me("*");

      operation.Ol("Status", "success");
      operation.Gl();
		}

		private void ValidateParameters() {

			foreach (dxI parameter in schema.X()) {
        if (parameter.Qo() && Ba.ik(N.MA(parameter.r()))) {
					throw new lU("500", (parameter.r() + " parameter shouldn't be empty."));
				}
			}
		}
		/// <summary>
		/// Builds url for Invoking the API.
		/// </summary>
		/// <param name="operation">The current operation.</param>
		/// <returns></returns>
		private string BuildUrl(dKl operation) {
			
			// Get required params
			string versionId = N.MA("VersionId");
			string bucket = N.MA("Bucket");
			bool useVirtualHosting = Ba.nv(N.MA("UseVirtualHosting"), true);
			int service = Ba.nu(N.MA("ServiceProvider"), 0);
			string customURL = N.MA("CustomURL");

			// First we need to get the region.
			string region = WYE.W(operation, N);

			// Then we can build our url.
			string url = WYE.E(region, customURL, service) + Ba.nt(N.MA("Key"), "");

			if (service != 255)
      {
				// Virtual hosted-style url: [bucket].[host]/[object]
				if (useVirtualHosting) {
					url = bucket + "." + url;
				}

			}
			
			// Add url schemma protocol.
			url = "https://"+ url;

			// Build the output.
			EoZ<BU> arguments = new EoZ<BU>();

			arguments.Add(new BU("acl", ""));

			if (!Ba.ik(versionId)) {
				arguments.Add(new BU("versionId", versionId));
			}

			string output = url + pp.AK(arguments);
			return output;
		}

		/// <summary>
		/// Collects the ACL and grant headers that have a value.
		/// </summary>
		/// <returns>Headers collection.</returns>
		private dop<string, string> GetRequestHeaders() {
			var requestHeaders = new dop<string, string>();

			string[] headers = new string[] { "ACL",
																				"GrantFullControl", "GrantRead", "GrantReadAcp",
																				"GrantWrite","GrantWriteAcp" };

			foreach (string header in headers) {
        string value = N.MA(header);
				if (!Ba.ik(value)) {
					dka.i(schema.eK(header, "other:internalname"), value);
					requestHeaders.yJ(schema.eK(header, "other:internalname"), value);
				}
			}
			return requestHeaders;
		}

		public void xF(Txg a) {

		}

		#endregion
	}
}
