/*
 * Passes single bytes and byte ranges to a connection object given to the constructor, with a
 * final argument of false. rGv instead passes a zero-length range from YHP.i with true, and calls
 * eI on the connection afterwards if the constructor flag was set.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Transactions;
using System.Data.SqlTypes;
using System.Windows.Forms;

namespace frp240r
{
    sealed class uWd : YSA
    {

        private VuT  connection;
        private bool closeOnEnd = false;

        public uWd (VuT paramConnection, bool paramCloseOnEnd)
        {
            connection = paramConnection;
            closeOnEnd = paramCloseOnEnd;
        }

        public override void rKJ(int paramInt)
        {
            // The cast keeps only the low byte of paramInt, so 300 becomes 44.
            Qo (new byte[] { (byte)paramInt }, 0, 1);
        }

        public override void Qo(byte[] paramArrayOfByte, int paramInt1, int paramInt2)
        {
            connection.M (paramArrayOfByte, paramInt1, paramInt2, false);
        }

        public override void rGv()
        {
            try
            {
                connection.M (YHP.i, 0, 0, true);
            }
            catch (Exception localIOException)
            {
                // Any exception is rethrown wrapped in uXP.
                throw new uXP (localIOException);
            }
            finally
            {
                // Being in finally, this runs whether or not the call above threw.
                if (closeOnEnd)
                    connection.eI();
            }
        }

    }

}
