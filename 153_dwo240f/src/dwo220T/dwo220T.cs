/*
 * Provides a fixed, empty implementation of the aS contract. Every query method returns null,
 * zero, false or a new zero-length array whatever its arguments, and every void method returns
 * without doing anything. No state is kept, so calls may come in any order and nothing carries
 * over between them. Pov offers an assertion entry point that ignores both the condition and the
 * message.
 */
using MelmeTro;
using System.Transactions;

namespace dwo220T
{
    internal sealed class Pot : aS
    {
        public aS li()
        {
            // Callers get null rather than an aS instance, so they must check before using it.
            aS pCMultipleResults = null;
            return pCMultipleResults;
        }

        public int lf()
        {
            int pCProcedures = 0;
            return pCProcedures;
        }

        public bool lo()
        {
            bool pCSQLState = false;
            return pCSQLState;
        }

        public gnr[] lK()
        {
            // A new zero-length array is made on each call, so callers can loop over it without a
            // null check and a change to one result never reaches another.
            gnr[] pCTables = new gnr[0];
            return pCTables;
        }

        public gux[] dv(string pString)
        {
            gux[] pCTypes = new gux[0];
            return pCTypes;
        }

        public gui[] v(string pString1, string pString2, string pString3, string[] pStrings)
        {
            gui[] pCColumns = new gui[0];
            return pCColumns;
        }

        public gnx[] A(string pString1, string pString2, string pString3)
        {
            gnx[] pCFunctionColumns = new gnx[0];
            return pCFunctionColumns;
        }

        public gug[] Z(string pString1, string pString2, string pString3)
        {
            gug[] pCForeignKeys = new gug[0];
            return pCForeignKeys;
        }

        public gnH[] X(string pString1, string pString2, string pString3, int pI)
        {
            gnH[] pCIndexes = new gnH[0];
            return pCIndexes;
        }

        public gnl[] lu(string pString1, string pString2, string pString3)
        {
            gnl[] pCPrimaryKeys = new gnl[0];
            return pCPrimaryKeys;
        }

        public guW[] ll(string pString1, string pString2, string pString3)
        {
            guW[] pcColumnPrivileges = new guW[0];
            return pcColumnPrivileges;
        }

        public gua[] ld(string pString1, string pString2, string pString3)
        {
            gua[] pCProcedures = new gua[0];
            return pCProcedures;
        }

        public dy dX(guo pProvider)
        {
            // No connection is made from the provider; the result is null, and the command from dw
            // and the transaction from ln are null too.
            dy pCConnection = null;
            return pCConnection;
        }

        public guj dw(dy pConnection)
        {
            guj pCCommand = null;
            return pCCommand;
        }

        public oE ln(dy pConnection, guQ pTransactionLevel, int pI)
        {
            oE pCTransaction = null;
            return pCTransaction;
        }

        public void lj()
        {
        }

        public void lT()
        {
        }

        public void lY()
        {
        }

        public void lc()
        {
        }

        public void dq(bool pB)
        {
        }

        public void lA()
        {
        }

        public void lZ()
        {
        }

        public void du()
        {
        }

        public void dP(int pI)
        {
        }

        public void dE(dy pConnection)
        {
        }
    }

    internal class Pov
    {
        /// <summary>
        /// Passes the default message "Assertion", so both overloads end in the same empty body.
        /// </summary>
        public static void D(bool pB) => D(pB, "Assertion");

        /// <summary>
        /// A false pB neither throws nor logs; the call has no effect.
        /// </summary>
        public static void D(bool pB, string pSMessage)
        {
        }
    }
}
