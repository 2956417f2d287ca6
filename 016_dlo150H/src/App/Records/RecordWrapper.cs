/*
 * Adds no members of its own and only forwards two objects to DR's constructor.
 */
namespace App.Records
{
    internal sealed class RecordWrapper : DR
    {
        /// <summary>
        /// Both arguments pass in the same order without checks, so nulls reach DR as given.
        /// </summary>
        public RecordWrapper(object first, object second) : base(first, second)
        {
        }
    }
}
