/*
 * Packet logger that writes incoming (FN) and outgoing (FH) blocks to an HM log set by vZ, tagged
 * by a channel name set by AK. While no log is set, nothing is written.
 */
using System;

namespace frp240r
{
    sealed class YTb : YTG
    {
        private string channelName = null;
        private HM logger = null;

        public void FN(byte[] data, int pos, int len)
        {
            if (logger != null)
            {
                // Level 3 gets a one-line length summary and level 5 gets the byte dump, both
                // under the channel's KE.PU label.
                logger.T(3, KE.PU.Gv(channelName), String.Concat("DataIn, Length: ", len));
                logger.y(5, KE.PU.Gv(channelName), data, 0, len);
            }
        }

        public void FH(byte[] data, int pos, int len)
        {
            if (logger != null)
            {
                logger.T(3, KE.PG.Gv(channelName), String.Concat("Send Begin - Length: ", len));
                logger.y(5, KE.PG.Gv(channelName), data, pos, len);
            }
        }

        public void vZ(HM log)
        {
            logger = log;
        }

        public void AK(string name)
        {
            channelName = name;
        }
    }
}
