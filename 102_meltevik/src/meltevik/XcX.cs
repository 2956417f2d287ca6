/*
 * Holds the metadata of one column as mutable string and bool fields. In XcL, cnq takes the column
 * name, R the internal property name, k and p the system and data-source types, C the schema
 * namespace and r whether the column is a key.
 */
namespace meltevik
{
	/// <summary>
	///  Metadata of a single column.
	/// </summary>
	internal sealed class XcX 
	{
		/// <summary>
		/// Sets S, v and H from the three arguments; none of the other fields are changed.
		/// </summary>
		public void U( string vValue , string hValue , string sValue )
		{
			this.S = sValue;
			v = vValue;
			H = hValue;
		}
		
		/// <summary>
		/// Copies every string and bool field to target, but not cnt, so target keeps its own cnt
		/// map.
		/// </summary>
		public void j( XcX target )
		{
			target.cnq = cnq;
			target.E = E;
			target.J = J;
			target.k = k;
			target.p = this.p;
			target.M = this.M;
			target.A = A;
			target.d = d;
			target.R = R;
			target.g = g;
			target.S = this.S;
			target.H = H;
			target.v = v;
			target.X = X;
			target.y = y;
			target.n = n;
			target.C = C;
			target.f = f;
			target.O = O;
			target.T = T;
			target.r = r;
			target.cnr = cnr;
			target.i = i;
			target.G = G;
			target.Y = this.Y;
			target.W = W;
			target.cns = cns;
		}
		
		internal string cnq = "";
		internal string E = "";
		internal string k = "";
		internal string p = "";
		internal string M = "This field is dynamic and maps to the OData column with the same name.";
		internal string A = "";
		internal string J = "";
		internal string d = "";
		internal string R = "";
		internal string S = "";
		internal string g = "";
		internal string v = "";
		internal string H = "";
		internal string X = "";
		internal string y = "";
		internal string n = "";
		internal string C = "";
		internal string f = "";
		internal string O = "";
		internal string T = "";
		internal bool i = false;
		internal bool G = false;
		internal bool r = false;
		internal bool W = false;
		internal bool cnr = false;
		internal bool Y = false;
		internal bool cns = false;
		internal XOj cnt = new XOj();
		
		public XcX( )
		{
		}
	}
}
