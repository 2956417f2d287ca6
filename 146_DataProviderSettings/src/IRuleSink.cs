/*
 * Applies a binary expression as a rule in a binding context.
 */
namespace DataProviderSettings {
    internal interface IRuleSink {
        void Apply(IBindingContext d, BinaryExpression expression);
    }
}
