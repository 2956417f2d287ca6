/*
 * Turns a provider name into a new settings catalog wrapped in a ProviderHandle2. FindProvider
 * looks the name up in ProviderNames without regard to case and takes the key at the same index in
 * providerKeys. CreateSettings then turns that key into a catalog object. The two arrays must keep
 * the same length and order.
 */
using System;

namespace QueryEngine {
	internal class ProviderLocator {
		public static readonly string[] ProviderNames = ((new string[]{"ado","cloudhub","apiserver","sync","arcesb","xls","rssis","bt"}));

		/// <summary>
		/// Entry i pairs with ProviderNames[i]. For example, "cloudhub" at index 1 selects
		/// "datahubh", which produces a ConnectionPropertyCatalog.
		/// </summary>
		private static readonly string[] providerKeys = ((new string[]{"ado","datahubh","odatah","synch","connector","xls","rssis","bt"}));

		public static ProviderHandle2 FindProvider(string providerName) {
			int num = -1;
			int num2 = 0;
			// The scan stops at the first match. If no name matches, including when providerName
			// is null, num stays -1 and the result is null.
			while (num2 < ProviderNames.Length) {
				if (ProviderNames[num2].Equals(providerName, StringComparison.CurrentCultureIgnoreCase)) {
					num = num2;
					break;
				}
				num2++;
			}
			ProviderHandle2 result;
			if (num == -1) {
				result = null;
			} else {
				ProviderSettingsBase settings = ProviderLocator.CreateSettings(providerKeys[num]);
				if (settings == null) {
					result = null;
				}
				else {
					result = new ProviderHandle2(settings);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Each call returns a new instance. An unknown key returns null, which FindProvider passes
		/// on as a null handle.
		/// </summary>
		private static ProviderSettingsBase CreateSettings(string key) {
			if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new PropertyMetadataTable();
			}
			if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog();
			}
			if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog2();
			}
			if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog4();
			}
			if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog5();
			}
			if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog3();
			}
			if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new SettingDescriptorCatalog();
			}
			if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return new ConnectionPropertyCatalog6();
			}
			return null;
		}
	}
}
