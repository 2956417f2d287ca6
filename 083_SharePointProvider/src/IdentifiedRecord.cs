/*
 * Sealed RecordBase subtype that adds no members of its own.
 */
namespace SharePointProvider
{
    internal sealed class IdentifiedRecord : RecordBase
    {
        /// <summary>
        /// Forwards id and name unchanged to the RecordBase constructor.
        /// </summary>
        public IdentifiedRecord(int id, string name) : base(id, name)
        {
        }
    }
}
