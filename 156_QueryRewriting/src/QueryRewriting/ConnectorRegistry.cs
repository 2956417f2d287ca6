/*
 * Turns a product type name into a row reader. GetConnectorHandle finds the name's position in
 * ProductTypeNames, reads the connector key at the same position in the parallel connectorKeys
 * array, and passes that key to GetProvider to get a property-list provider. Both arrays are
 * filled together in the static constructor, so they must stay the same length and order. An
 * unknown name, or a key GetProvider does not recognise, yields null rather than an exception.
 */
using System;
using System.Security.Cryptography;

using QueryRewriting;
using ZenraRa;

namespace QueryRewriting {
    internal class ConnectorRegistry {
        public static readonly string[] ProductTypeNames;

        private static readonly string[] connectorKeys;

        public static RowReader GetConnectorHandle(string text) {
            int num = -1;

            // The match ignores case under the current culture, so "ADO" finds "ado", and the
            // first match wins. A null text equals no entry, so the method returns null.
            for (int i = 0; i < ConnectorRegistry.ProductTypeNames.Length; i++) {
                if (ConnectorRegistry.ProductTypeNames[i].Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                    num = i;
                    break;
                }
            }
            if (num == -1) {
                return null;
            }
            // For example, "apiserver" is at index 2, so key "odatah" is used, and GetProvider
            // maps it to ConnectionPropertyCatalog5.Instance.
            IListProvider provider = ConnectorRegistry.GetProvider(ConnectorRegistry.connectorKeys[num]);
            if (provider == null) {
                return null;
            }
            return new RowReader(provider);
        }

        private static IListProvider GetProvider(string text) {
            // Keys are compared without regard to case. A recognised key returns an existing
            // static instance rather than a new object, and anything else gives null.
            if ("ado".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog4.Instance;
            }
            if ("datahubh".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return SapConnectionPropertyTable.Default;
            }
            if ("odatah".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog5.Instance;
            }
            if ("synch".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return PropertyCatalog.Instance;
            }
            if ("connector".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return SapProviderSettings.Instance;
            }
            if ("xls".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog2.Instance;
            }
            if ("rssis".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog.Instance;
            }

            if ("bt".Equals(text, StringComparison.CurrentCultureIgnoreCase)) {
                return ConnectionPropertyCatalog3.Instance;
            }
            return null;
        }

        public static string GetUnsetValue() {
            return null;
        }

        public ConnectorRegistry() {
        }

        /// <summary>
        /// ProductTypeNames[i] is the name callers pass and connectorKeys[i] is the key GetProvider
        /// understands. Entries 0, 5, 6 and 7 are the same in both arrays, while entries 1 to 4
        /// differ.
        /// </summary>
        static ConnectorRegistry() {
            string[] array = new string[8];
            array[0] = "ado";
            array[1] = "cloudhub";
            array[2] = "apiserver";
            array[3] = "sync";
            array[4] = "arcesb";
            array[5] = "xls";
            array[6] = "rssis";
            array[7] = "bt";
            ConnectorRegistry.ProductTypeNames = array;
            array = new string[8];
            array[0] = "ado";
            array[1] = "datahubh";
            array[2] = "odatah";
            array[3] = "synch";
            array[4] = "connector";
            array[5] = "xls";
            array[6] = "rssis";
            array[7] = "bt";
            ConnectorRegistry.connectorKeys = array;
        }
    }
}
