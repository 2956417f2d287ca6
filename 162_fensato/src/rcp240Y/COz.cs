using System;

namespace rcp240Y
{
	internal abstract class COz
	{
		protected internal String T = null;

		protected internal COF F = null;

		protected internal CXd i = null;

		protected internal String W = "EvdeFen";

		protected internal COz(COF source) {
			F = source;
		}

		public abstract void tr();

		public abstract GFK[] tl();

		public abstract GGw[] yJ(String p0);

		public abstract GCy[] tw();

		public abstract GCu[] ys(String p0);

		public abstract GFK[] tB();

		public void q(CXd context) {
			i = context;
		}

		public void O(String value) {
			W = value;
		}

		public void I(String value) {
			T = value;
		}


		public static readonly String A = "__SOURCE_COLUMN_NAME_OF_RELATIONAL_DATAMODEL";

		public static readonly String U = "__SOURCE_COLUMN_CQL_TYPE_OF_RELATIONAL_DATAMODEL";

		internal sealed class QJ {
			public String O;
			public int E;
			public String X;
			/// <summary>
			/// Column kind; only "partition_key" makes W return true.
			/// </summary>
			public String l = "regular";
			public QJ(String name, int typeCode, String type, String kind) {
				O = name;
				E = typeCode;
				X = type;
				l = kind;
			}

			public bool W() {
				bool isPartitionKey = "partition_key".Equals(l);
				return isPartitionKey;
			}
		}

		internal sealed class Qx {
			public String[] P;
			public QJ[] r;
			public QJ[] T;
			public readonly String f;
			public Qx(String name) {
				f = name;
			}

			public Qx() : this(null) { }

			/// <summary>
			/// On the first call it filters r for partition-key columns and caches the result in T,
			/// which is an empty array when there are none. Later changes to r are not seen, and r
			/// must be set before that first call.
			/// </summary>
			public QJ[] F() {
				QJ[] result = null;
				if (T != null) {
					result = T;
				} else {
					KJV<QJ> keys = new KJV<QJ>();
					for (int index = 0; index < r.Length; index++) {
						QJ column = r[index];
						if (column.W()) {
							keys.Add(column);
						}
					}
					if (keys.mB() > 0) {
						T = (QJ[])keys.j(typeof(QJ));
					} else {
						T = new QJ[0];
					}
					result = T;
				}
				return result;
			}

			/// <summary>
			/// Returns a single name unchanged; otherwise joins all names in P with the separator
			/// through HG.us.
			/// </summary>
			public String V(String separator) {
				String result;
				if (P.Length == 1) {
					result = P[0];
				} else {
					result = HG.us(separator, P);
				}
				return result;
			}

			public bool L() {
				bool single = P.Length == 1;
				return single;
			}
		}
	}
}
