/*
 * Wraps a function call as a select item that can be copied at a new index and position, and
 * rendered as text.
 */
namespace CodeMessages {

internal class FunctionCallItem : oiZ, oiP, oQU, IMetadata, IDisplayable, oQc {
    public FunctionCallItem(FunctionCall function,IMetadata metadata,TableSpec table) : base((ISelectItem)function,metadata,table) {
    }
    protected FunctionCallItem(int index,oEQ.XB.Xv position,FunctionCallItem source) : base(index,position,(oiP)source) {
    }
    protected override oir GW(int index,oEQ.XB.Xv position) {
        // The copy gets its index and position from the arguments and takes this item as its
        // source.
        oir copy = new FunctionCallItem(index,position,this);
        return copy;
    }
    public override string Lv() {
        oSZ formatter = oSZ.a();
        // The call is placed alone in a one-item list so the formatter can render it.
        ExpressionList<ISelectItem> items = new ExpressionList<ISelectItem>();
        items.Add((FunctionCall)(object)Lp());
        string text = formatter.H(items);
        return text;
    }
    public override bool Wk() {
        // This is true for every instance, whatever call it wraps.
        bool result = true;
        return result;
    }
}
}
