/*
 * A QuicConnection that also keeps the key it was created under; the router passes host:port as
 * this key.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dds230s;
using dds230n;
using QueryEngine;
using dds230x;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class QuicConnection2 : QuicConnection {
		// Fields
		private string connectionId;

		public QuicConnection2(object owner, object syncRoot, QuicConnectionRouter router, string connectionId) : base(owner, syncRoot, router) {
			// The empty default is replaced at once by the argument, which is stored as given.
			this.connectionId = "";
			this.connectionId = connectionId;
		}
	}
}
