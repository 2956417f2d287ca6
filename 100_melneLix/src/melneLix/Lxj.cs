/*
 * Overrides two base members by forwarding each call and its arguments unchanged to one private
 * LxB instance.
 */
namespace melneLix
{
    class LxJ : xq
    {
        /// <summary>
        /// Created with the object and reused by both overrides, so any state LxB keeps is shared
        /// between them.
        /// </summary>
        private LxB r = new LxB();

         public override LCo<string> nH()
         {
            LCo<string> returnVal = this.r.nH();
            return returnVal;
         }

         public override string qr(string colSQL, qn i)
         {
            string returnVal = this.r.qr(colSQL, i);
            return returnVal;
         }
    }
}
