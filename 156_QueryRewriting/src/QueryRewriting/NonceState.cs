/*
 * Holds per-nonce state: the nonce text, a usage count, a realm, a validity flag and the time it
 * was issued. SecondsRemaining counts down a 600-unit window from that issue time.
 */
namespace QueryRewriting
{
    internal sealed class NonceState : Asn1Base
    {
        private string nonceValue = null;
        private int usageCount = 0;
        private string realm = null;
        private long issuedAt = 0;
        private bool valid = false;
        public NonceState()
        {
        }
        public string NonceValue()
        {
            string value = nonceValue;
            return value;
        }
        public void SetNonceValue(string value)
        {
            nonceValue = value;
        }
        public int UsageCount()
        {
            int count = usageCount;
            return count;
        }
        public void SetUsageCount(int count)
        {
            usageCount = count;
        }
        public string Realm()
        {
            string value = realm;
            return value;
        }
        public void SetRealm(string value)
        {
            realm = value;
        }
        public void SetIssuedAt(long time)
        {
            this.issuedAt = time;
        }
        public int SecondsRemaining()
        {
            // issuedAt is compared with ArrayUtil.t() divided by 1000, so SetIssuedAt must use the
            // same units. For example, issuedAt 1000 against a current value of 1450 gives 150.
            // The result goes negative once the window has passed.
            int seconds = (int)(this.issuedAt + 600L - ArrayUtil.t() / 1000L);
            return seconds;
        }
        public bool IsValid()
        {
            bool result = valid;
            return result;
        }
        public void SetValid(bool value)
        {
            valid = value;
        }
    }
}
