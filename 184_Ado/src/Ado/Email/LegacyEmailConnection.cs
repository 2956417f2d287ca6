using System;
using System.Web;
using System.Security.Principal;

namespace Ado.Email {
	/// <summary>
	/// This is a compatablity class to keep older code running.
	/// </summary>
	[Obsolete]
	internal class LegacyEmailConnection : EmailConnection2 {

		/// <summary>
		/// Initializes a new instance of the LegacyEmailConnection class.
		/// </summary>
		[Obsolete]
		public LegacyEmailConnection() : base() { }

		/// <summary>
		/// Initializes a new instance of the LegacyEmailConnection class.
		/// </summary>
		/// <param name="listener"> An event listener object that supports some of your event handling needs (optional).</param>
		[Obsolete]
		public LegacyEmailConnection(VR listener) : base((Va)listener) { }

	}

}
