/*
 * Holds connection settings as public mutable fields with no behaviour; every string starts as
 * null, and flag and limit start at -1.
 */
using System;

namespace QueryEngine {

	internal class ConnectionSettings3 {

		public int flag = -1;

		public String name = null;

		public String label = null;

		public String source = null;

		public String target = null;

		public String path = null;

		public String tag = null;

		/// <summary>
		/// Defaults to 60, the only positive default among the numeric fields.
		/// </summary>
		public int timeoutSeconds = 60;

		public int limit = -1;

		public String prefix = null;

		public String suffix = null;

		public String query = null;

		public String key = null;

		public String specialFields = null;

		public String mode = null;

		public String extra = null;

		public String title = null;

		// Create
		public ConnectionSettings3() {
		}

		// Const 
		public static int KindNone = 0;
		public static int KindSingle = 1;
		public static int KindMultiple = 2;

	}

}
