/*
 * Builds schema-object results by appending the static view or table set for each requested type
 * that matches, and returns the shared type array whatever name is asked. All three static arrays
 * start empty, so results stay empty until they are assigned.
 */
using System.Data;

namespace AmazonS3Metadata {
	internal class ViewTableProvider : MetadataProviderBase {
		public ViewTableProvider(ProviderContext context, ProviderOptions options) : base(context, options) {
		}

		public override SchemaObject[] ResolveObjects(string catalog, string schema, string name, string[] objectTypes) {
			// Starting empty means an empty objectTypes array yields a zero-length result rather
			// than null.
			SchemaObject[] result = new SchemaObject[0];
			for (int index = 0; index < objectTypes.Length; index++) {
				// Each entry adds at most one set, checked against "view" before "table".
				if (ResponseDecoder.ks(objectTypes[index], "view")) {
					// Duplicate entries append the set again.
					result = Concat(result, ViewObjects);
				} else if (ResponseDecoder.ks(objectTypes[index], "table")) {
					result = Concat(result, TableObjects);
				}
			}
			return result;
		}

		private SchemaObject[] Concat(SchemaObject[] first, SchemaObject[] second) {
			// Sized to hold both inputs, e.g. 2 and 3 items give length 5.
			SchemaObject[] combined = new SchemaObject[first.Length + second.Length];
			ArrayUtil.e(first, 0, combined, 0, first.Length);
			ArrayUtil.e(second, 0, combined, first.Length, second.Length);
			return combined;
		}

		public override SchemaType[] ResolveTypes(string name) {
			// The name argument is ignored.
			return SchemaTypes;
		}

		public static SchemaObject[] TableObjects = new SchemaObject[0];
		public static SchemaObject[] ViewObjects = new SchemaObject[0];
		public static SchemaType[] SchemaTypes = new SchemaType[0];
	}
}
