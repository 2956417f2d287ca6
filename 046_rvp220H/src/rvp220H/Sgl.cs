/*
 * Wraps the inherited fp result in an SgS.
 */
namespace rvp220H {
internal sealed class Sgl:SKZ {
public Sgl(SKW source, Sgu settings):base(source, settings) {
}
public override SdX fp(SYn request, Cel context) {
// A base result that is not an SKo throws InvalidCastException here.
SKo baseResult = (SKo)base.fp(request, context);
SdX result = new SgS(baseResult);
return result;
}
}
}
