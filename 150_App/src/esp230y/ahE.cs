/*
 * Subclasses sGb so that each SOK call returns a fresh aPf worker bound to this instance.
 */
using System.Security;

using EvdeFen.CoreInternal;
using EvdeFen.Data.ODBC.SparkSQL;
using EvdeFen.Data.ODBC.CoreInternal;
using EvdeFen.Data.ODBC.CoreInternal.Api.Authentication;
using EvdeFen.Data.ODBC.CoreInternal.Core;
using EvdeFen.Data.ODBC.CoreInternal.Remoting.Rest.Netsuite;
using EvdeFen.Data.ODBC.CoreInternal.Remoting.Rest.Netsuite.Data;
using EvdeFen.Data.ODBC.CoreInternal.Remoting.Rest.Netsuite.Data.Json;
using EvdeFen.Data.ODBC.CoreInternal.Security;
using EvdeFen.Data.ODBC.CoreInternal.Util;

namespace esp230y {
	internal sealed class ahE : sGb {
		// Methods
		public ahE(object state) : base(null, state) {
		}

		protected internal override sXZ SOK() {
			// Passes false and this instance into aPf, so every call yields a distinct worker that
			// refers back to its creator.
			sXZ worker = new aPf(false, (sGb) this);
			return worker;
		}
	}
}
