/*
 * Declares value-type records nested in GTf, each only public fields with no behavior, plus a
 * static GTz whose single check returns a constant.
 */
using System.Collections.Concurrent;
using System.Data.SqlTypes;
using System.Management;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Transactions;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;
using Microsoft.Win32;

namespace ue220y {
	internal partial class GTf {
		/// <summary>
		/// Copying this struct copies the array reference in r, so both copies share one byte
		/// buffer.
		/// </summary>
		public struct sE {
			public uint V;
			public uint gfq;
			public ushort I;
			public ushort L;
			public ushort H;
			public ushort y;
			public int A;
			public byte[] r;
			public long Q;
		}

		public struct st {
			public string y;
			public GTf.Zp H;
		}

		public struct oc {
			public int h;
			public GTf.opp L;
		}

		public struct ny {
			public GTf.ZE L;
			public GTf.ZE f;
		}

		public struct ux {
			public GTf.ZL i;
			public bool k;
		}
	}
	internal static class GTz {
		/// <summary>
		/// Returns false on every call, since result is never reassigned.
		/// </summary>
		public static bool k() {
			bool result = false;
			return result;
		}
	}
}
