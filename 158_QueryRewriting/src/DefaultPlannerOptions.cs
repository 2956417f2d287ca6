/*
 * Concrete planner options whose CreateOptions returns a fresh instance carrying the base class
 * defaults.
 */
namespace QueryRewriting {
    internal sealed class DefaultPlannerOptions : PlannerOptions {
        public override PlannerOptions CreateOptions() {
            PlannerOptions options = (PlannerOptions)new DefaultPlannerOptions();
            return options;
        }
    }
}
