/*
 * Delegates lookups and edits to a single WXS instance. As the WcO overrides Wt and WP run, each
 * one first hands table the value of m(), then passes the element name on.
 */
namespace rxo220u {
  internal class WSt : WcO {
	private WXS table;

	public WSt() {
	  table = new WXS();
	}

	public WXJ R(int index) {
	  WXJ item = table.j(index);
	  return item;
	}

	public int j(string value) {
	  return table.f(value);
	}

	public string f() {
	  return table.K();
	}

	public void C() {
	  table.G();
	}

	public void C(int index) {
	  table.K(index);
	}

	protected internal override void Wt(string uri, string name, string qualifiedName, bool isEmpty) {
	  table.O(m());
	  table.w(name);
	}

	protected internal override void WP(string uri, string name, string qualifiedName, bool isEmpty) {
	  table.O(m());
	  table.b(name, R());
	}
  }
}
