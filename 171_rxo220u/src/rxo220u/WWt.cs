/*
 * Owns one SeO container built from the source object and hands out views that share it. WcV, Wch,
 * Wcn and WcM each get a fresh WWn reader. E, for a named sheet, gets a forward-only WWM reader. O
 * calls n on the container and then disposes it, so every view created earlier is left sharing a
 * disposed container.
 */
using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// A workbook that allows more than one worksheet to be opened at a time.
	/// </summary>
	internal class WWt {
		private SeO container;
		private object source;
		public WWt(object source) {
			this.source = source;
			container = new SeO(null, source);
		}
		public void m(string value) {
			container.cQ(value);
		}
		public void O() {
			container.n();
			container.Dispose();
		}
		public WcV V() {
			WSe reader = new WWn(container);
			WcV result = new WcV(reader, this.source);
			return result;
		}
		public WcX E(string name, WcV first, Wcn second) {
			WSe reader = new WWM(container);
			WcX result = new WcX(reader, this.source, name, first, second);
			return result;
		}
		public Wch j() {
			WSe reader = new WWn(container);
			Wch result = new Wch(reader, this.source);
			return result;
		}
		public Wcn x() {
			WSe reader = new WWn(container);
			Wcn result = new Wcn(reader, this.source);
			return result;
		}
		public WcM K() {
			WSe reader = new WWn(container);
			WcM result = new WcM(reader, this.source);
			return result;
		}
		public void f(cIZ stream) {
			container.E(stream);
		}
	}
}
