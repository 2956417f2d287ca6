using System;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Copies an object to another bucket and then checks the source object.
	/// </summary>
	internal class WYY : sp {
		internal Txg A;

		#region Operation implementation

		public void yK(dKl operation) {

      A = operation.GS();
      Ba.HI(operation.Gx(), A, false);

			var copyResult = operation.OJ(new WYd(), A);

			// continue only if the copy succeeded
			if (copyResult != null && copyResult.Length > 0 &&
        Ba.nB(copyResult[0].MA("Status"), "Success")) {

				// assign the bucket source and destination properties to our duplicate properties
				A.BO("Bucket", A.MA("BucketSource"));
				A.BO("Object", A.MA("ObjectSource"));

				try {
					
					var checkResult = operation.OJ(new WYT(), A);
					
					if (copyResult != null && copyResult.Length > 0 &&
            Ba.nB(checkResult[0].MA("Status"), "Success")) {

            operation.Ol("Status", "Success");
					}
          operation.Gl();

				} catch (System.Exception) {
					throw new lU("MoveObject",
						"The object could not be deleted from the source bucket!");
				}

			}
			else {
				throw new lU("MoveObject",
					"The object could not be copied from the source bucket to the specified destination!");
			}

		}
	  #endregion

		#region ISchemaOperation Members

		/// <summary>
		/// See interface.
		/// </summary>
		public string xJ() {
			string result = null;

			return result;
		}

	  #endregion


	}
}
