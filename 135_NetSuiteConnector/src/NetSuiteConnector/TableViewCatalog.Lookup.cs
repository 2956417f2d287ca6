/*
 * Keeps static registries of settings tables and row lists keyed by upper-cased name, and hands
 * out catalog instances bound to one name. Open copies the matching entries into a new instance.
 * GetSetting, HasSetting, ReadValues and GetRows then read that instance's state. Initialize
 * builds the row lists under fixed upper-case keys.
 */
using System;

using System.Collections.Generic;


using NetSuiteConnector;

namespace NetSuiteConnector {
    internal partial class TableViewCatalog {
        /// <summary>
        /// Keyed by upper-cased name; Open attaches settings and rows only when its key is present
        /// here.
        /// </summary>
        private static LookupTable<string, LookupTable<string, string>> Connections;

        /// <summary>
        /// Row lists stored under upper-case keys; Open takes the one whose key matches its name.
        /// </summary>
        private static LookupTable<string, List<string[]>> ResultSets;

        private LookupTable<string, string> settings;

        private List<string[]> rows;

        public string GetSetting(string name) {
            string value = null;
            string key , result ;
            // A null or empty name returns null without touching settings; otherwise the
            // upper-cased name is looked up, so "host" and "HOST" find the same entry.
            bool missing = !string.IsNullOrEmpty(name);
            if (!missing) {
                result = value;
            } else {
                key = name.ToUpper();
                missing = !settings.ContainsKey(key);
                if (!missing) {
                    value = settings.w(key);
                }
                result = value;
            }
            return result;
        }

        public List<string[]> GetRows() {
            List<string[]> result = rows;
            return result;
        }

        public bool HasSetting(string name) {
            bool result = !(GetSetting(name) == null);
            return result;
        }

        public string[] ReadValues() {
            ConnectionStringCursor cursor = settings.J();
            // The array is sized before the cursor is walked, and each element is cast to string
            // as it is stored.
            string[] values = new string[settings.u()];
            int index = 0;
            while (cursor.Ea()) {
                values[index++] = (string)cursor.EL();
            }
            return values;
        }

        public static TableViewCatalog GetDefault() {
            TableViewCatalog catalog = Open("NetSuite");
            return catalog;
        }

        public static bool Exists(string name) {
            string key = name.ToUpper();
            bool found = Connections.ContainsKey(key);
            return found;
        }

        /// <summary>
        /// Always returns a new instance; for an unknown name its settings and rows stay null.
        /// </summary>
        public static TableViewCatalog Open(string name) {
            string key = name.ToUpper();
            TableViewCatalog catalog = new TableViewCatalog();
            TableViewCatalog result ;
            bool missing = !Connections.ContainsKey(key);
            if (!missing) {
                catalog.settings = Connections.w(key);
                catalog.rows = ResultSets.w(key);
            }
            result = catalog;
            return result;
        }

        private static void Initialize() {
            List<string[]> list = new ItemList<string[]>();
            // "NetSuite".ToUpper() gives "NETSUITE", the key GetDefault reaches through Open. The
            // list is registered before Prepare is handed it, so anything Prepare adds shows up in
            // the stored list.
            ResultSets.J("NetSuite".ToUpper(), list);
            Prepare(list);
            list = new ItemList<string[]>();
            // The order of these calls sets the row order of the SUITEQL list.
            AddTableDescriptors2(list);
            AddTableEntries(list);
            AddTableViews2(list);
            AddTableDescriptors(list);
            AddTableViews(list);
            AddTableEntries2(list);
            AddTableViews3(list);
            ResultSets.J("SUITEQL", list);
            list = new ItemList<string[]>();
            AddViewDescriptors(list);
            ResultSets.J("SUITETALK", list);
        }

        private static void Prepare(List<string[]> list) {
        }
    }
}
