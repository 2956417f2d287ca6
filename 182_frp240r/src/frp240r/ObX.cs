namespace frp240r
{
    /// <summary>
    /// Connection step that keeps asking for more input while the last message still differs from
    /// BackendMessageType.b, up to a fixed cap.
    /// </summary>
    internal sealed class ObX : ObM<YTT>
    {
        protected internal override OFH Fo(YTT owner, OFH previous, OGr message)
        {
            // Pending stays true until a message equal to BackendMessageType.b arrives.
            bool pending = !message.AK().W(BackendMessageType.b);
            p++;
            // After 101 calls p exceeds 100 and null is returned, so the loop ends even if
            // messages keep coming.
            return (p > 100) ? null : (pending ? OFH.R : null);
        }

        protected internal override OFH Tp(YTT owner, OFH previous)
        {
            // Only a previous result equal to FrontendMessageType.i moves on to an OFW step; anything else yields
            // null.
            return previous.AK().W(FrontendMessageType.i) ? ((OFH)new OFW()) : null;
        }

        protected internal override OFH Dm(YTT owner)
        {
            OFH result = new OSY();
            return result;
        }

        public override string ToString()
        {
            string text = "Flush pending messages";
            return text;
        }
    }
}
