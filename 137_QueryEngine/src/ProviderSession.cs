/*
 * Session built on JsonTokenReader; ExecuteScript loads the script text with SetSource and then
 * parses it, in that order.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168

namespace QueryEngine
{
internal class ProviderSession:JsonTokenReader{
public ProviderSession():this(null){
}
public ProviderSession(SessionOptions options):base(options){
}
public void ExecuteScript(string script){
SetSource(script);Parse();
}
}
}
