/*
 * Subclasses ControlChannelBase so that each overridden callback is passed unchanged to the
 * ChannelCoordinator given at construction. The coordinator then resolves the connection and
 * either logs the event or buffers the data.
 */
namespace Archiving
{
    internal sealed class ControlChannelAdapter : ControlChannelBase
    {
        private ChannelCoordinator coordinator;

        public ControlChannelAdapter(object ac, object ae, ChannelCoordinator ag) : base(ac, ae)
        {
            this.coordinator = null;
            // This field must be non-null, because every override dereferences it without a check.
            this.coordinator = ag;
        }

        protected internal override void kY(string ac, int ae, string ag)
        {
            this.coordinator.LogControlMessage(ac, ae, ag);
        }

        protected internal override void kx(string ac, int ae, bool[] ag)
        {
            this.coordinator.OnControlStatus(ac, ae, ag);
        }

        protected internal override void ka(string ac, byte[] ae, bool ag)
        {
            // Received bytes go to OnControlData, which feeds them into the coordinator's message
            // splitter.
            this.coordinator.OnControlData(ac, ae, ag);
        }

        protected internal override void kF(string ac, int ae, string ag)
        {
            this.coordinator.LogControlError(ac, ae, ag);
        }

        protected internal override void ko(string ac, int ae, string ag)
        {
            this.coordinator.LogConnectionEvent(ac, ae, ag);
        }

        /// <summary>
        /// Close, status and request-completion callbacks reach coordinator handlers that do
        /// nothing.
        /// </summary>
        public override void dhg(string ac)
        {
            this.coordinator.OnControlClosed(ac);
        }

        public override void J(object ac, byte[] ae, string ag, string aj, string am, bool[] an)
        {
            this.coordinator.OnControlRecord(ac, ae, ag, aj, am, an);
        }

        public override void Ni(object ac, string ae)
        {
            this.coordinator.OnControlMessageObject(ac, ae);
        }

        public override void N(object ac, string ae, string ag, int[] aj, string[] am, string[] an, string[] ao)
        {
            this.coordinator.OnRequestComplete(ac, ae, ag, aj, am, an, ao);
        }
    }
}
