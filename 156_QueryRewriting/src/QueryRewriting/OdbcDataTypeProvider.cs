/*
 * Maps column metadata to native type names for a connection host. SetHandle stores the host that
 * SupportsNativeDataType reads. The "SupportNativeDataType" setting is read once and cached.
 * Report stores a driver name that decides whether GetItems returns the built-in type table.
 * Resolve only answers when native types are enabled. It prefers an explicit "SystemDataType"
 * value and otherwise looks for a table entry whose h equals the column's m(). TryMatch and
 * Transform return false and null.
 */
using System;

namespace QueryRewriting
{
	internal class OdbcDataTypeProvider : IRecordResolver, IHandleProvider {
		private IConnectionHost host;

		private bool? supportsNative;

		/// <summary>
		/// Set only through Report; while it is null, GetItems passes null to StringUtil2.uQ.
		/// </summary>
		private string driverName; // drivername


		public void SetHandle(IConnectionHost dbdriver) {
			host = dbdriver;
		}

		public IConnectionHost GetHandle() {
			IConnectionHost driver = host;
			return driver;
		}

		public virtual void Report(string ex) {
			driverName = ex;
		}

		// this may vary with server datatype
		public virtual NativeTypeInfo[] GetItems() {
			// Returns null when StringUtil2.uQ matches driverName with "odbc"; in that case
			// Resolve can only answer from "SystemDataType".
			if (StringUtil2.uQ("odbc", driverName))
				return null;

			// A new array is built on every call. Resolve scans it in order and returns the first
			// entry whose h matches.
			NativeTypeInfo[] nativedatatypes = new NativeTypeInfo[]
			               	{
			               		new NativeTypeInfo("tinyint", 14, 3, null, null, null, 1, false, 2, false, false, false, "tinyint", 0, 0, null, 10),
								new NativeTypeInfo("smallint", 10, 5, null, null, null, 1, false, 2, false, false, false, "smallint", 0, 0, null, 10),
								new NativeTypeInfo("int", 11, 10, null, null, null, 1, false, 2, false, false, false, "int", 0, 0, null, 10),
								new NativeTypeInfo("bigint", 12, 19, null, null, null, 1, false, 2, false, false, false, "bigint", 0, 0, null, 10),
								new NativeTypeInfo("float", 15, 7, null, null, null, 1, false, 2, false, false, false, "float", null, null, null, 2),
								new NativeTypeInfo("double", 8, 15, null, null, null, 1, false, 2, false, false, false, "double", null, null, null, 10),
								new NativeTypeInfo("numeric", 21, 38, null, null, null, 1, false, 2, false, false, false, "numeric", 0, 38, null, 10),
								new NativeTypeInfo("decimal", 7, 38, null, null, null, 1, false, 2, false, false, false, "decimal", 0, 38, null, 10),
								new NativeTypeInfo("bit", 3, 1, null, null, null, 1, false, 2, null, false, null, "bit", 0, 0, null, null),
								new NativeTypeInfo("date", 5, 10, "'", "'", null, 1, false, 3, null, false, null, "date", null, 0, 1, null),
								new NativeTypeInfo("datetime", 6, 27, "'", "'", null, 1, false, 3, null, false, null, "datetime", 0, 7, 3, null),
								new NativeTypeInfo("time", 17, 16, "'", "'", null, 1, false, 3, null, false, null, "time", 0, 7, 0, null),
								new NativeTypeInfo("varchar", 16, 2000, "'", "'", null, 1, false, 3, null, false, null, "varchar", null, null, null, null),
								new NativeTypeInfo("char", 23, 2000, "'", "'", null, 1, false, 3, null, false, null, "char", null, null, null, null),
								new NativeTypeInfo("binary", 1, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null),
								new NativeTypeInfo("uuid", 9, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null)

			               	};
			return nativedatatypes;
		}

		// Get the native typename from the meta datatype
		public virtual string Resolve(ColumnInfo2 m) {

			if (!SupportsNativeDataType())
				return null;

			// An explicit "SystemDataType" value on the column wins over the table lookup.
			string @native = m.vs("SystemDataType");
			if (@native != null)
				return @native;

			NativeTypeInfo[] natives = GetItems();
			if (natives != null) {
				for (int i = 0; i < natives.Length; i++) {
					if (m.m() == natives[i].h) {
						return natives[i].D;
					}
				}
			}
			return null;
		}

		public virtual bool TryMatch(ColumnInfo2 metatype, int scale) {
			return false;
		}

		public virtual object Transform(object o, ColumnInfo2 meta, int scale) {
			return null;
		}

		// Provider supports native datatypes; enabled through the
		// SupportNativeDataType setting.
		protected internal bool SupportsNativeDataType() {
			// The setting is read on the first call only, and the result, true or false, is cached
			// in the nullable field. If host is still null or rx throws, false is cached.
			// SetHandle must therefore run before the first Resolve, or native types stay off for
			// this instance.
			if (supportsNative == null) {
				try {
					supportsNative = StringUtil2.uD(host.rx("SupportNativeDataType"), false);
				} catch (Exception) {
					supportsNative = false;
				}
			}
			return (bool) supportsNative;
		}

	} // class
} // namespace
