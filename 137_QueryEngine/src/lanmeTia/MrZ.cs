/*
 * Abstract base that hands each dw request straight to the subclass's dT and returns fixed
 * defaults: null from ro, int.MaxValue from rb and rJ.
 */
using System;

namespace lanmeTia {

internal abstract class MrZ : Mra, MrH, MrV, MrI, MrF {

protected abstract MrF dT(Mpw request);

protected MrZ(String name, MrV owner) : base(name, owner) {}

protected override MrF dw(Mpw request) {
MrF result = this.dT(request);
return result;
}

public override String ro() {
String result = null;
return result;
}

public override int rb() {
int result = int.MaxValue;
return result;
}

public override int rJ() {
int result = int.MaxValue;
return result;
}

public override MrV[] rd() {
// A new one-element array is built on every call, so callers never share it.
var result = new MrV[] { this };
return result;
}
}
} // lanmeTia
