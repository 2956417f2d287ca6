/*
 * Lets the base builder produce the result, then returns that result wrapped in an OptionsWrapper.
 */
namespace ConnectorCore
{
    internal sealed class WrappingProviderBuilder : ProviderBuilderBase
    {
        public WrappingProviderBuilder(ProviderContext context, ProviderSettings settings)
            : base(context, settings)
        {
        }

        public override ProviderResult Build(ProviderRequest request, ProviderState state)
        {
            // The cast throws InvalidCastException unless the base result is ProviderOptions or
            // null.
            ProviderOptions options = (ProviderOptions)base.Build(request, state);
            ProviderResult wrapper = new OptionsWrapper(options);
            return wrapper;
        }
    }
}
