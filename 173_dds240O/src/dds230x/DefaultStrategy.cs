/*
 * A strategy that hands the base constructor null plus its options, and creates a new core on each
 * CreateCore call.
 */
namespace dds230x {
    internal sealed class DefaultStrategy : StrategyBase {
        public DefaultStrategy(object options) : base(null, options) {
        }
        protected internal override StrategyCore CreateCore() {
            // The core gets false and this strategy instance itself.
            StrategyCore core = new StrategyCoreImpl(false, this);
            return core;
        }
    }
}
