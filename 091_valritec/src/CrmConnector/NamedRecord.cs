/*
 * Declares a sealed RecordBase subtype that only forwards an id and name.
 */
namespace CrmConnector
{
    internal sealed class NamedRecord: RecordBase
    {
        /// <summary>
        /// Both arguments go unchanged, in order, to the base constructor.
        /// </summary>
        public NamedRecord(int id, string name):base(id,name) {
        }
    }
}
