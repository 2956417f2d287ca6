/*
 * Hev request of kind Hey.Ju with empty SQL, built inactive with sync on and the given label.
 */
namespace fpp240k
{
    internal sealed class Her : Hev
    {
        public Her(string label, NBq connection, NAL context)
            : base(Hey.Ju, false, true, "", connection, context, 0, label)
        {
        }
    }
}
