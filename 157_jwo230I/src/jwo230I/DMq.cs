/*
 * Holds the parsed metadata for one cache key: a loaded flag, namespace prefixes, types keyed by
 * namespace and name, a set of processed strings, and the message and port-type lists. V,
 * H(string), M, b, U, t(string) and l(string) each lock the collection they touch. The loaded
 * flag, the two lists and C's return are accessed without a lock. DMw.b skips loading while H() is
 * true and calls t() once parsing is done.
 */
using System;
using System.Collections.Generic;
namespace jwo230I {
	internal class DMq {
		private bool loaded = false;
		private fgH<string, string> namespaces = new fgH<string, string>();
		private fgH<string, DMI> types = new fgH<string, DMI>();
		private System.Collections.Generic.HashSet<string> processed = new System.Collections.Generic.HashSet<string>();
		private DfS<DMD> messages;
		private DfS<DMD> portTypes;

		public bool H() {
			bool result = this.loaded;
			return result;
		}
		public void t() {
			this.loaded = true;
		}
		/// <summary>
		/// Called by DMw after WSDL parsing; both lists are stored by reference.
		/// </summary>
		public void H(DfS<DMD> messages, DfS<DMD> portTypes) {
			this.messages = messages;
			this.portTypes = portTypes;
		}
		/// <summary>
		/// First write wins: a prefix already present keeps its original URI.
		/// </summary>
		public void V(string prefix, string namespaceUri) {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(this.namespaces, ref lockTaken);
				bool exists = this.namespaces.ContainsKey(prefix);
				if (!exists) {
					this.namespaces.xK(prefix, namespaceUri);
				}
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.namespaces);
				}
			}
		}
		/// <summary>
		/// Reverse lookup that returns the first prefix, in the order keys.Tq yields them, whose
		/// URI equals namespaceUri, or null when none matches.
		/// </summary>
		public string H(string namespaceUri) {
			fgH<string, string> syncRoot = this.namespaces;
			lock (syncRoot) {
				Dfx keys = Hw.lt(this.namespaces);
				while (keys.TA()) {
					string key = (string) keys.Tq();
					if (this.namespaces.t(key).Equals(namespaceUri)) {
						return key;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Joins the two parts with a colon, so ("urn:a", "Order") gives "urn:a:Order". DMw.b
		/// builds the same key format when it resolves type references.
		/// </summary>
		private string BuildKey(string namespaceUri, string name) {
			string key = namespaceUri + ":" + name;
			return key;
		}
		public bool M(string namespaceUri, string name) {
			string key = this.BuildKey(namespaceUri, name);
			bool lockTaken = false;
			bool found;
			try {
				System.Threading.Monitor.Enter(this.types, ref lockTaken);
				found = this.types.ContainsKey(key);
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.types);
				}
			}
			return found;
		}
		public DMI b(string namespaceUri, string name) {
			string key = this.BuildKey(namespaceUri, name);
			bool lockTaken = false;
			DMI type;
			try {
				System.Threading.Monitor.Enter(this.types, ref lockTaken);
				bool exists = this.types.ContainsKey(key);
				if (exists) {
					type = this.types.t(key);
				}
				else {
					type = null;
				}
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.types);
				}
			}
			return type;
		}
		/// <summary>
		/// A duplicate key is ignored, so the first DMI registered for a name stays.
		/// </summary>
		public void U(string namespaceUri, string name, DMI type) {
			string key = this.BuildKey(namespaceUri, name);
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(this.types, ref lockTaken);
				bool exists = this.types.ContainsKey(key);
				if (exists) {
					return;
				}
				this.types.xK(key, type);
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.types);
				}
			}
		}
		/// <summary>
		/// Membership test on the processed set; l adds to the set, and together the two let
		/// callers mark a value once and skip it later.
		/// </summary>
		public bool t(string value) {
			bool lockTaken = false;
			bool found;
			try {
				System.Threading.Monitor.Enter(this.processed, ref lockTaken);
				found = this.processed.Contains(value);
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.processed);
				}
			}
			return found;
		}
		public void l(string value) {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(this.processed, ref lockTaken);
				this.processed.Add(value);
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(this.processed);
				}
			}
		}
		public DfS<DMD> l() {
			DfS<DMD> result = this.messages;
			return result;
		}
		public DfS<DMD> g() {
			DfS<DMD> result = this.portTypes;
			return result;
		}
		/// <summary>
		/// Returns null instead of the map when types.b() is 0. Otherwise it returns the live map
		/// itself, without taking its lock.
		/// </summary>
		public fgH<string, DMI> C() {
			bool empty = this.types.b() == 0;
			fgH<string, DMI> result;
			if (!empty) {
				result = this.types;
			}
			else {
				result = null;
			}
			return result;
		}
	}
}
