/*
 * Subclasses DataChannelBase and passes each overridden callback to the ChannelCoordinator.
 * Received data goes to message splitting and every other callback goes to logging.
 */
namespace Archiving
{
    internal sealed class DataChannelAdapter : DataChannelBase
    {
        private ChannelCoordinator coordinator;

        public DataChannelAdapter(object ac, object ae, ChannelCoordinator ag) : base(ac, ae)
        {
            this.coordinator = null;
            this.coordinator = ag;
        }

        public override void BB(int ac, string ae)
        {
            this.coordinator.LogDataInfo(ac, ae);
        }

        public override void ix(string ac, int ae, string ag, string aj)
        {
            // The fourth argument aj is not forwarded.
            this.coordinator.LogDataWarning(ac, ae, ag);
        }

        public override void BN(byte[] ac, bool ae)
        {
            // The coordinator splits these bytes into messages keyed by the data channel's pF()
            // and Un() values.
            this.coordinator.OnDataReceived(ac, ae);
        }

        public override void BE(int ac, string ae)
        {
            this.coordinator.LogDataError(ac, ae);
        }

        public override void l(int ac, string ae)
        {
            this.coordinator.LogRaw(ac, ae);
        }

        public override void vi()
        {
            this.coordinator.OnDataClosed();
        }

        public override void R(string ac)
        {
            this.coordinator.LogDataLine(ac);
        }

        public override void m(byte[] ac, string ae, string ag, string aj, bool[] am)
        {
            this.coordinator.SendDataEvent(ac, ae, ag, aj, am);
        }
    }
}
