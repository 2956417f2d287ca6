/*
 * Creates a new factory that ignores its settings, and wraps options in an OFu handler.
 */
namespace frp240r {
internal class DefaultProtocolFactory : OGO {
public OGO DG(qY settings) {
OGO factory = new DefaultProtocolFactory();
return factory;
}
public OlN Dl(OSW options) {
OlN handler = new OFu(options);
return handler;
}
}
}
