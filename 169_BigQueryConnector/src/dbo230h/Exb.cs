/*
 * Describes one bound column: its source table q, name f, alias b, catalog metadata I, and a
 * generated name S that the binder may assign later.
 */
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Collections;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Exb
	{
		public readonly SOi q;
		
		public readonly string f;
		
		public readonly string b;
		
		public readonly SZu I;
		
		public string S;
		
		internal Exb(SOi table, string name, string alias, SZu column)
		{
			this.q = table;
			this.f = name;
			this.b = alias;
			this.I = column;
		}
		
		public Exb X(string alias)
		{
			// The copy does not carry over S.
			Exb result = new Exb(this.q, this.f, alias, this.I);
			return result;
		}
		
		public string X()
		{
			string result = aa.PJ(this.S, this.b);
			return result;
		}
		
		public Exb c(SOi table)
		{
			// b and f are combined through aa.PJ into the new name. The metadata is rebuilt with
			// the outer table's catalog, schema and names, and S is kept so the generated name
			// survives the move.
			string name = aa.PJ(this.b, this.f);
			SZu column = null;
			bool flag = this.I != null;
			if (flag)
			{
				column = new SZu(this.I.X(), table.Y(), table.U(), table.Q(), table.T(), name, name, this.I.I(), this.I.s(), this.I.N(), this.I.H(), this.I.wX(), this.I.wc(), this.I.wv(), this.I.wE(), this.I.wO(), this.I.wI(), this.I.wk(), this.I.ws(), this.I.wN(), (System.Collections.Hashtable)null);
			}
			Exb exb = new Exb(table, name, null, column);
			exb.S = this.S;
			Exb result = exb;
			return result;
		}
	}
}
