/*
 * Maps a product alias to a ColumnReader built over one of several connection-property singletons.
 * ProductAliases and internalNames are parallel arrays. The alias found at index i selects
 * internalNames[i], which GetProductEntry then turns into a catalog instance. An unmatched alias,
 * or an internal name with no branch, yields null.
 */
using System;
using System.Data.Common;

namespace Archiving 
{
	internal class ProductResolver 
	{
		public static readonly string[] ProductAliases = { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
		/// <summary>
		/// Must keep the same length and order as ProductAliases. For example, "cloudhub" at index
		/// 1 selects "datahubh", which maps to ConnectionPropertyCatalog.Instance.
		/// </summary>
		private static readonly string[] internalNames = { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };
		public static ColumnReader FindProduct(string alias) {
			int found = - 1;
			for (int index = 0; 
				index < ProductAliases.Length; 
				index++) {
				// Compares with current-culture case-insensitivity and stops at the first match. A
				// null alias matches nothing, so the method returns null.
				if (ProductAliases[index].Equals(alias, StringComparison.CurrentCultureIgnoreCase)) {
					found = index;
					break;
				}
			}

			if (found == -1) {
				return null;
			} else {
				ConnectionPropertyBase entry = GetProductEntry(internalNames[found]);
				// Guards against an internal name that GetProductEntry has no branch for.
				if (entry == null) return null;
				return new ColumnReader(entry);
			}
		}

		private static ConnectionPropertyBase GetProductEntry(string internalName) {
			if ("ado".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return PropertyMetadataTable.Instance;
			}
			if ("datahubh".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog.Instance;
			}
			if ("odatah".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog5.Instance;
			}
			if ("synch".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog3.Instance;
			}
			if ("connector".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog4.Instance;
			}
			if ("xls".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog6.Instance;
			}
			if ("rssis".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyMetadata.Instance;
			}
			if ("bt".Equals(internalName, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog2.Default;
			}
			return null;
		}
	}
}
