/*
 * Declares an abstract record-source layer: concrete subclasses must supply every record
 * operation, from lookup and writing to import, deletion and reporting, while construction is
 * handed to the base type.
 */
namespace QueryRewriting
{
    internal abstract class RecordSourceBase : RecordSource
    {
        public abstract void SetName(string name);
        public abstract void WriteRecord(string name, string type, string value, int flags, string source, int size, string format, string schema, string catalog, bool overwrite);
        public abstract Record FindRecord(string name);
        public abstract void ImportRow(string name, string type, string value, string source, string format, string schema, string catalog, string table, string column, string description, int flags, int size);
        public abstract void Delete(string name);
        public abstract void Rename(string name);
        public abstract void Reset(string name);
        /// <summary>
        /// The compiler chooses between the two Report overloads by the argument's static type,
        /// AssertionList or Failure.
        /// </summary>
        public abstract void Report(AssertionList assertions);
        public abstract void Report(Failure failure);
        public abstract void Update(Record record, bool overwrite, bool notify);
        public abstract bool IsAvailable(int index);
        /// <summary>
        /// Holds no state of its own and passes the argument unchanged to the RecordSource
        /// constructor.
        /// </summary>
        public RecordSourceBase(object b) : base(b)
        {
        }
    }
}
