/*
 * Reflector for the pipe keyword that only rejects it. Its constructor throws a CRG telling script
 * authors to use rsb:call, and pl throws a CRt with the same message. No object of this class can
 * be built through the shown constructor, so scripts using the keyword fail while they are being
 * parsed.
 */
using System.Web;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================
    internal sealed class CHN : CRj, CRC, CFB
    {


        /// <summary>
        /// Constructs a new reflector for this language element.
        /// </summary>
        public CHN(CjV prefixArg)
        {
            // The constructor throws before storing anything, so construction never completes.
            throw new CRG("deprecated",
                            "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.",
                            g);
        }


        /// <summary>
        /// Executes the reflector.
        /// </summary>
        public override void pl(Cpl b)
        {
           // Carries the same message as a CRt rather than a CRG, and no keyword is attached.
           throw new CRt("deprecated",
                            "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.");
        }
    }
    //====================================================================
    // END CLASS
    //====================================================================
}
