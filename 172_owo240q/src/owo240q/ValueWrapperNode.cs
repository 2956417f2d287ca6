using owo240q;
namespace owo240q {
	internal sealed class ValueWrapperNode : GBs {
						/// <summary>
						/// Base receives null first, then the value.
						/// </summary>
						public ValueWrapperNode(object value) : base(null, value) {
		}
		protected internal override NYO QQr() {
// Each call builds a new GQf from false and this node.
NYO result = new GQf(false, (GBs)this);
return result;
}
	}
}
