/*
 * Holds a key format number, 2 by default, beside seven TextBuilder parts on which GetText calls
 * s, both at construction and whenever an owner calls it.
 */
using System;
namespace DataProvider {
internal sealed class KeyFormatState : BaseComponent {
private int keyFormat;
private TextBuilder keyPart1 = new TextBuilder();
private TextBuilder keyPart2 = new TextBuilder();
private TextBuilder keyPart3 = new TextBuilder();
private TextBuilder keyPart4 = new TextBuilder();
private TextBuilder keyPart5 = new TextBuilder();
private TextBuilder keyPart6 = new TextBuilder();
private TextBuilder keyPart7 = new TextBuilder();
public KeyFormatState() {
this.GetText();
this.keyFormat = 2;
}

public int GetKeyFormat() {
return this.keyFormat;
}

public void SetKeyFormat(int format) {
this.keyFormat = format;
}

public void GetText() {
this.keyPart1.s();
this.keyPart2.s();
this.keyPart3.s();
this.keyPart4.s();
this.keyPart5.s();
this.keyPart6.s();
this.keyPart7.s();
}

public override Object Clone() {
// MemberwiseClone copies only references, so a clone shares the same seven TextBuilder instances
// as the original.
return this.MemberwiseClone();
}

}
}
