using System;
using System.Data.SqlTypes;
using System.Data.Common; 
using System.Xml.XPath;

namespace rxo220u {
	/// <summary>
	/// Removes the lock from a file.
	///</summary>
	///<remarks>
	/// <para>
	///   The provider will set the lock to null.
	/// </para>
	///</remarks>
	internal class ShJ:fV {
		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef b) {
			string fileID = b.kc("FileId");

			if (pO.YF(fileID)) {
				throw new Af("", "FileId is required.");
			}

			// Setting lock to null in the JSON body removes the lock.
			string data = "{\"lock\":null}";
			// Reuses the lock request so headers, As-User and outputs match locking.
			SXk.E(data,b,fileID);
		}

		///  <summary>
		///  Returns an explanation of the last error.
		///  </summary>
		///  <returns>
		///  A String containing the explanation.
		///  </returns>
		/// <remarks>
		/// <para>
		///   Whenever a procedure fails (returns false) this can be used to obtain an error message explaining what went wrong.
		/// </para>
		/// </remarks>
		public string yg() {
			string op=null;
			return op;
		}
	}
}
