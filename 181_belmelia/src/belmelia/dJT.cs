/*
 * Keeps per-operation state for an AdO component: three texts, a resizable list of name/value/note
 * entries addressed through a selected index, and a saved response text. When the source passed in
 * is a dcM, several callbacks are forwarded to it. HS clears all this state after the base reset,
 * and xW triggers that. lS answers two item names itself and leaves the rest to the base.
 */
using belmelia;

namespace belmelia
{
internal sealed class dJT : AdO {
	private dcM owner = null;
	private AFx itemList = new AFx();
	private string primaryText = null;
	private string secondaryText = null;
	private string tertiaryText = null;
	private AFx entries = new AFx();
	private int selectedIndex=-1;
	private string extraText = null;
	private AYQ pendingResult = null;
	private string responseText = null;
	private dHB helper = null;
		public dJT(object source, object context) : base(source,context) {
			helper = new dHB(null,context);
			helper.h(3);
			helper.ss(true);
			// owner is set only when source is a dcM; otherwise every forwarding method below does
			// nothing.
			bool isOwner = source is dcM;
			if ( isOwner) {
				this.owner = (dcM)source;
			}

		}
		public void M(string value){
			primaryText=value;
		}
		public void j(string value){
			secondaryText = value;
		}
		public void b(string value){
			this.tertiaryText = value;
		}
		public void L(int value){
			// Sets the entry count: the list is cut to value or grows with empty entries.
			while (entries.Count > value && entries.Count > 0) {
				entries.RemoveAt(entries.Count - 1);
			}
			while (entries.Count < value) {
				entries.Add(new Entry());
			}
		}
		public void w(int value){
			selectedIndex = value;
		}
		public void r(string value){
			// Entry setters act only when selectedIndex names an existing entry, so -1 after HS,
			// or 3 with three entries, is ignored.
			bool outOfRange = selectedIndex >= entries.Count || selectedIndex < 0;
			if (!outOfRange) {
				((Entry)entries[selectedIndex]).SetName(value);
			}
		}
		public void o(string value){
			bool outOfRange = selectedIndex >= entries.Count || selectedIndex < 0;
			if (!outOfRange) {
				((Entry)entries[selectedIndex]).SetValue(value);
			}
		}
		public void i(string value){
			bool outOfRange = selectedIndex >= entries.Count || selectedIndex < 0;
			if (!outOfRange) {
				((Entry)entries[selectedIndex]).SetNote(value);
			}
		}
		public void n(string value){
			extraText = value;
		}
		public override void xW(){
			this.HS();
		}
		
		/// <summary>
		/// For Response, a call with D() false stores item.o() and returns empty text, and a later
		/// call with D() true returns that stored text, which is null before any store.
		/// TransferredHeaders with D() true is answered by MV.
		/// </summary>
		protected internal override string lS(IMe item){
		string result;
			if ( item.i("TransferredHeaders") && item.D() ) {
				result = MV();
			}else if (item.i("Response")) {
				if (item.D()) {
					result = responseText;
				}else{
					responseText = item.o();
					result = "";
				}
			}else{
				result = base.lS(item);
			}
			return result;
		}
		public void h(string name,string type,byte[] data){
			bool noOwner = this.owner == null;
			if ( !noOwner) {
				this.owner.gR(name,type,data);
			}
		}
		public void h(string first,string second,string third,string fourth,string fifth,string sixth){
			bool noOwner = this.owner == null;
			if (!noOwner) {
				this.owner.fS(first,second,third,fourth,fifth,sixth);
			}
		}
		public void p(string first,string second,string third){
			bool noOwner = this.owner == null;
			if ( !noOwner) {
				this.owner.gO(first,second,third);
			}
		}
		public override void aN(int code,string first,string second){
			bool noOwner = this.owner == null;
			if (!noOwner) {
				this.owner.gQ(code,first,second);
			}
		}
		public override void N(int code,string text){
			bool noOwner = this.owner == null;
			if (!noOwner) {
				this.owner.Qv(code,text);
			}
		}
		public override void df(string text,bool[] flags){
			bool noOwner = this.owner == null;
			if ( ! noOwner) {
				this.owner.QE(text,flags);
			}
		}

		/// <summary>
		/// Runs the base reset first, then replaces both lists with new ones, nulls the texts and
		/// sets the selection back to -1.
		/// </summary>
		protected internal override void HS(){
			base.HS();
			primaryText = null;
			secondaryText = null;
			itemList = new AFx();
			this.tertiaryText = null;
			entries = new AFx();
			selectedIndex = -1;
			extraText = null;
			pendingResult = null;
			responseText = null;
		}
	private sealed class Entry {
		private string name = null;
		private string value = null;
		private string note = null;
		private AFx items = new AFx();
		/// <summary>
		/// A new entry starts with empty strings rather than null.
		/// </summary>
		public Entry() {
			name = "";
			value = "";
			this.note = "";
		}
		public void SetValue(string text){
			value = text;
		}
		public void SetName(string text){
			name = text;
		}
		public void SetNote(string text){
			this.note = text;
		}
	}
}
}
