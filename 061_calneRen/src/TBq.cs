using System.Data.Odbc;
using EvdeFen.ODBC.DynamicsGP;
namespace calneRen {
/*	<summary>
	Schema provider that delegates to the shared schema builder.
	</summary>	*/
internal class TBq : Br {
	public override TNF<string> Fa() {
		TNF<string> result = this.schema.Fa();
		return result;
	}
	public override string eH(string a, WX b) {
		string result = this.schema.eH(a, b);
		return result;
	}
	private TBz schema = new TBz();
}
}
