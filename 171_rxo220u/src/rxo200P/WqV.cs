/*
 * Closes the workbook described by the item's settings through Wgg.W. When a connection object is
 * attached, it also releases that connection's "_userconnection" value through the shared Wqy.i
 * instance. It then marks the item with success=true.
 */
using System;
using EvdeFen.ODBCDriver.Common;

namespace rxo200P
{
    internal class WqV : Wqy, qL 
    {
        public String Dx()
        {
            String result = "";

            return result;
        }

        public void DD(iVj item)
        {
            WqR settings = Wqy.r(item);
            Wgg.W(settings);
            try
            {
                if (item.bf("connection") != null)
                {
                    yP connection = (yP)item.bf("connection");

                    Wqy.i.h(connection.yD("_userconnection"));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while releasing the connection is rethrown as an HB "Close" error,
                // and success is not set.
                throw new HB("Close", LF.jQ(ex));
            }

            item.Rv("success", "true");
            item.KP();
        }
    }
}
