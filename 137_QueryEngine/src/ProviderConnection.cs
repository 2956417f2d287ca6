/*
 * Connection type with no behaviour of its own; both constructors defer to ConnectionBase2, the
 * parameterless one passing null options.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168

namespace QueryEngine
{
internal class ProviderConnection:ConnectionBase2{
public ProviderConnection():this(null){
}
public ProviderConnection(ConnectionOptions2 options):base(options){
}
}
}
