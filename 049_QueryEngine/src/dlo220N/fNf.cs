/*
 * Runs one POP procedure call: it wraps the procedure data in an fAL and calls the member chosen
 * by the Operation value in fut. Connect, disconnect and delete also write a result row through a,
 * and an unmatched operation does nothing.
 */
#define DEBUG
#define TRACE


using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{    
    /// <summary>
    /// Executes post operations for the gmailUpdateProcessDataPOP
    /// </summary>
    internal class fNf : fVz, odY
    {
        public string pl()
        {
            string tableName = null;
            return tableName;
        }

        public void nZ(Qjg a)
        {
            AR(a);

            fAL em = new fAL(a);
            string operation = fut.gn("Operation");
            if (oLz.Tv(operation, "popGetPart"))
            {
                em.I();
            }
            else if (oLz.Tv(operation, "connect"))
            {
                em.h();
                a.iK("Status", "Successfully connected.");
                a.MC();
            }
            else if(oLz.Tv(operation, "popDisconnect"))
            {
                string result = em.v();
                a.iK("Status", result);
                a.MC();
            }
            else if(oLz.Tv(operation, "popListMessages"))
            {                
                // Listing calls em.O when a dateafter value is given and em.J when it is empty.
                if (!oLz.hN(a.HZ("dateafter")))
                {                    
                    em.O();
                }
                else
                {
                    em.J();
                }
            }
            else if (oLz.Tv(operation, "popDelete"))
            {
                em.m();
                // Delete reports success true once em.m() returns without throwing.
                a.iK("success", "true");
                a.MC();
            }
        }               
    }
}
