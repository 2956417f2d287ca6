/*
 * Tests whether an lb error matches QYb or QYN, and builds QYN errors from a dtt source.
 */
namespace cjo240E
{
    internal sealed class QYJ : tl
    {
        /// <summary>
        /// A dtd error is judged only by whether its H() result is a QYb; any other error must
        /// itself be a QYN, so null yields false.
        /// </summary>
        public static bool k(lb error)
        {
            return (!(error is dtd) ? (error is QYN) : (((dtd) error).H() is QYb));
        }

        /// <summary>
        /// Both tl helpers are passed null as their second argument.
        /// </summary>
        public static lb r(dtt source)
        {
            return new QYN(tl.k(source, null), tl.G(source, null));
        }
    }
}
