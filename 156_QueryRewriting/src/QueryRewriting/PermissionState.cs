/*
 * Holds a peer address, an active flag and a creation time for one permission. SecondsRemaining
 * counts down a 300-unit window from that creation time.
 */
namespace QueryRewriting
{
    internal sealed class PermissionState : Asn1Base
    {
        private string peerAddress = null;
        private long createdAt = 0;
        private bool active = false;
        public PermissionState()
        {
        }
        public string PeerAddress()
        {
            string address = peerAddress;
            return address;
        }
        public void SetPeerAddress(string address)
        {
            peerAddress = address;
        }
        public int SecondsRemaining()
        {
            // Uses the same units as NonceState. For example, createdAt 1000 against a current
            // value of 1100 leaves 200, and the result is negative once the window has passed.
            int seconds = (int)(createdAt + 300L - ArrayUtil.t() / 1000L);
            return seconds;
        }
        public void SetCreatedAt(long time)
        {
            createdAt = time;
        }
        public bool IsActive()
        {
            bool result = this.active;
            return result;
        }
        public void SetActive(bool value)
        {
            this.active = value;
        }
    }
}
