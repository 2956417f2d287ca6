/*
 * Lists schemas and fetches one schema through two operations registered by n: index 0
 * "listSchemas" with no parameters, and index 1 "getSchema" with one String. L then invokes them
 * by index. Any failure is logged at level 3 when B is set, and turns into an empty list or null.
 */
namespace QueryEngine
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

    internal class SchemaLister : SchemaProviderBase, ISchemaProvider {

		public TypedList<string> ListSchemas() {
			TypedList<string> result;
			try {
				EnsureInitialized();
				object obj = L(0, new object[0]);
				// A result that is not a List<String> gives an empty list rather than an error.
				if (obj is List<String>) {
					List<String> list = (List<String>)obj;
					result = new TypedList<string>(list);
				} else {
					result = new TypedList<string>();
				}
			} catch (Exception ex) {
				if (B != null) {
					ILogSink obj2 = B;
					int index = 3;
					string preTag = "[ |Q-Id]\t[META|Schema] ListSchemas ";
					string val = "Warning: {0}";
					object[] array = new object[1];
					array[0] = StringUtil.vb(ex);
					obj2.LogText(index,preTag,LogFormat.k(val,array));
				}
				result = new TypedList<string>();
			}
			return result;
		}
		public string GetSchema(string name) {
			string result;
			try {
				EnsureInitialized();
				Int32 index = 1;
				object[] array = new object[1];
				array[0] = name;
				result = (string)L(index, array);
			} catch (Exception ex) {
				if (B != null) {
					ILogSink obj = B;
					int index2 =3;
					string preTag = "[ |Q-Id]\t[META|Schema] GetSchema ";
					string val = "Warning: {0}";
					object[] array = new object[1];
					array[0] = StringUtil.vb(ex);
					obj.LogText(index2,preTag,LogFormat.k(val,array));
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Uses double-checked locking on V. v is set before the n calls, so if n throws,
		/// initialization is still treated as done and later L failures are only logged.
		/// </summary>
		private void EnsureInitialized() {
			if (v) {
				return;
			}
			bool lockTaken = false;
			object val = default(object);
			try {
				Monitor.Enter(val = V, ref lockTaken);
				if (v) {
					return;
				}
				v = true;
				n(0, "listSchemas", new Type[0]);
				int index =1;
				string preTag = "getSchema";
				Type[] array = new Type[1];
				array[0] = typeof(String);
				n(index, preTag, array);
			} finally {
				if (lockTaken) {
					Monitor.Exit(val);
				}
			}
		}
	}
}
