/*
 * Two Record subclasses whose constructors only forward their arguments to Record's constructors.
 */
namespace App.Querying {
    class IndexedRecord : Record {
        public IndexedRecord(int index, string name) : base(index, name) { }
    }
    class NamedRecord : Record {
        /// <summary>
        /// Passes the literal 0 as the only argument to Record's constructor.
        /// </summary>
        public NamedRecord() : base(0) { }
        public NamedRecord(int index, string name) : base(index, name) { }
        public NamedRecord(string name) : base(name) { }
    }
}
