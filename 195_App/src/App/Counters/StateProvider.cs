namespace App.Counters {
    internal sealed class StateProvider : BaseProvider {
        /// <summary>
        /// Passes null as the base constructor's first argument and forwards i as its second.
        /// </summary>
        public StateProvider(object i) : base(null, i) {
        }
        protected internal override ProviderState CreateState() {
            // Each call builds a new snapshot tied to this provider.
            ProviderState i = new StateSnapshot(false, this);
            return i;
        }
    }
}
