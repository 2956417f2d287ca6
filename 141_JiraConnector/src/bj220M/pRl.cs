/*
 * h raises a volatile flag that is never reset, and volatile makes the write visible to other
 * threads.
 */
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRl {
		public void h() {
			signaled = true;
		}

		private volatile bool signaled = false;

		public pRl() {
		}
	}
}
