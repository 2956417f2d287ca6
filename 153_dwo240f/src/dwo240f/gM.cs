/*
 * Adds a private string array field to the sealed partial class gM, which derives from gJ.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Common;
using EvdeFen.Data;

namespace dwo240f {
	internal sealed partial class gM : gJ {
		/// <summary>
		/// Defaults to null until something assigns it, so any reader must handle null.
		/// </summary>
		private string[] hm;
	}
}
