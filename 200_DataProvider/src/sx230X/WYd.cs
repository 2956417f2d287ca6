using System;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Copies an object from a source bucket to a destination bucket.
	/// </summary>
	internal class WYd : sp {

		#region Operation implementation

		public void yK(dKl operation) {
			TsN copier = null;
      Txg settings = operation.GS();
      Ba.HI(operation.Gx(), settings, false);

			// normalize the paths
			string source = TrimLeadingSlash(operation.UI("objectsource"));
			string destination = Ba.nt(TrimLeadingSlash(operation.UI("objectdestination")), source);

			settings.BO("Bucket", operation.UI("bucketdestination"));

			if(Ba.nu(settings.MA("ServiceProvider"), 0) != 255)
      {
        string region = WYE.W(operation, settings);
				settings.BO("Region", region);
      };
			
			try {

				var path = new WxI(operation, settings, "s3://" + operation.UI("bucketsource") + "/" + source);
				
				copier = new TZZ(path,
					new WxF(path), true);

				copier.Sx(new WxN(Wxh.Unknown, source), new WxN(Wxh.Unknown, destination));


			  operation.Ol("status", "success");

        operation.Gl();
			}
			finally {
				// The copier is released whether or not Sx throws.
				if (copier != null) {
					copier.yK();
				}
			}		

		}

	  #endregion

		#region ISchemaOperation Members

		/// <summary>
		/// See interface.
		/// </summary>
		public string xJ() {
			string result = "";

			return result;
		}

		#endregion

    #region Utilities

    /// <summary>
    /// Removes a leading slash, if any.
    /// </summary>
		private string TrimLeadingSlash(string item) {

			string result;

      // Input that does not start with / is returned as is; only input starting with / reaches
      // TTh.i(item, 1).
      if (Ba.ik(item) || !item.StartsWith("/")) {
        result = item;
			}
			else {
        result = TTh.i(item, 1); 
			};
		  return result;

		}

    #endregion


	}
}
