using System;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Checks whether an object exists in a bucket.
	/// </summary>
	internal class WYT : sp {
    /// <summary>
    /// Flag indicating the existence of the object.
    /// </summary>
		private bool exists;

    // holds the operation's settings
		private Txg settings;

		#region Operation implementation

		public void yK(dKl operation) {

      this.settings = operation.GS();
      Ba.HI(operation.Gx(), settings, false);

			string bucket = settings.MA("Bucket");
			string objectName = settings.MA("Object");

			string region = WYE.W(operation, settings);
      settings.BO("Region", region);
			
			// build out an S3 path to try and resolve
			string qualifiedPath = "s3://" + bucket + "/" + objectName;

			WxI pathResolver = new WxI(operation, settings, qualifiedPath);

			TsN serverHandler =
				WxJ.h().h(pathResolver);

			this.exists = serverHandler.Ke(new WxN(Wxh.Unknown, pathResolver.W()));

			operation.GO();

			if (this.exists) {
			  operation.Ol("Status", "Success");
			}

      operation.Gl();
		}
	  #endregion

		#region ISchemaOperation Members

		public string xJ() {
			string result = null;

			return result;
		}

	  #endregion

	}
}
