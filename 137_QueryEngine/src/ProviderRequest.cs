/*
 * Command type that adds nothing to CommandBase; the parameterless constructor forwards null
 * options.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168

namespace QueryEngine
{
internal class ProviderRequest:CommandBase{
public ProviderRequest():this(null){
}
public ProviderRequest(CommandOptions options):base(options){
}
}
}
