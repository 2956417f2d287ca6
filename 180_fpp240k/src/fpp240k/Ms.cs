/*
 * Ms builds its text form by handing itself and h to a new Mw.
 */
namespace fpp240k
{
    internal class Ms : Mc
    {
        /// <summary>
        /// Starts at 1 and is read again on each ToString call.
        /// </summary>
        internal int h = 1;

        internal Ms()
        {
        }

        public override string ToString()
        {
            Mw mw = new Mw(this, h);
            string result = mw.ToString();
            return result;
        }
    }
}
