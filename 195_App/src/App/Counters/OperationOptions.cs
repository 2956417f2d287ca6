/*
 * Plain holder of per-operation settings with no behaviour of its own. All fields are public and
 * mutable. maxRows starts at -1, every flag starts false, and reference fields such as
 * environment, columns and names stay null until set.
 */
namespace App.Counters {
    internal sealed class OperationOptions {
        public int maxRows = -1;

        public bool isPrimary = false;
        public bool ifNotExists = false;
        public ConnectionInfo environment;

        public SchemaSource schemaSource;
        public string keyspace;
        public string[] columns;
        public string scope;
        public string collection;
        public string bucket;
        public string name;

        public bool isEnabled = false;
        public bool isDefault = false;
        public bool isRequired = false;
        public bool isCached = false;
        public bool isTransient = false;
        public bool isHidden = false;
        public bool isSystem = false;
        public bool isAsync = false;
        public bool isStrict = false;
        public bool isCompressed = false;
        public bool isSet = false;
    }
}
