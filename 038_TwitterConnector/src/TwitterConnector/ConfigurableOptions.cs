/*
 * Adds only constructors to OptionsBase; the source defaults to null.
 */
namespace TwitterConnector
{
internal class ConfigurableOptions : OptionsBase
{
public ConfigurableOptions() : this(null)
{
}
public ConfigurableOptions(OptionsSource source) : base(source)
{
}
}
}
