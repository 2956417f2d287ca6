/*
 * Option fields for hlb transfers. Both constructors set K to 3, M to 0 and a new empty dok; the
 * location overload also sets p.
 */
namespace owo230N {

internal class hlY {
	public hlf g;

	public rVp<string, string> dok;

	public string d;

	public string o;

	public string h;

	public string U;

	public string L;

	public string X;

	public string n;

	public bool dol;

	public int K;

	public int M;

	public string p;

	public string a;

	public bool dom;

	public bool don;

	public string[] u;

	public rVp<string, string>[] doo;

	public string[] R;

	public hlY() {
		this.M = 0;
		this.K = 3;
		this.dok = new rVp<string, string>();
	}

	public hlY(string location) {
		this.p = location;
		this.M = 0;
		this.K = 3;
		this.dok = new rVp<string, string>();
	}
}
}
