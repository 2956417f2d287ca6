/*
 * Lists a database's collections as table and view descriptions. Create picks the subclass from
 * the data model name. The setters supply the label, the owning connection and the database name,
 * and they must run before GetTables or GetViews, because the subclasses read owner's settings.
 */
namespace ApiScript.Translation {
    internal abstract class CollectionCatalog {
        protected internal string prefix = "EvdeFen";
        protected internal string collectionName;
        protected internal MongoConnection owner;

        public abstract CollectionInfo[] GetTables();

        public abstract CollectionInfo[] GetViews();

        public void SetLabel(string label) {
            prefix = label;
        }

        public void SetOwner(MongoConnection connection) {
            owner = connection;
        }

        public void SetCollectionName(string name) {
            collectionName = name;
        }

        /// <summary>
        /// Only a dataModel that SY matches with "Relational" gives the relational catalog; every
        /// other value gets the standard one.
        /// </summary>
        public static CollectionCatalog Create(string dataModel) {
            CollectionCatalog catalog;
            if (StringHelper.SY("Relational", dataModel)) {
                catalog = new RelationalCollectionCatalog();
            } else {
                catalog = new StandardCollectionCatalog();
            }
            return catalog;
        }
    }
}
