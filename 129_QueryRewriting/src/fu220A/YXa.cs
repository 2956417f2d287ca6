using System;
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXa : YpM, QY, vD, YXY {
		/// <summary>
		/// Filled by g and read by mz. The this.C(...) call in mG is a separate inherited method
		/// that shares the name.
		/// </summary>
		protected internal WhI<YpJ> C = new WhI<YpJ>();
		protected internal bool a;
		public abstract void ma();
		public abstract void Yl(cQJ row);
		public string YO() {
			var result = (string)(null);
			return result;
		}
		public virtual void eN(cra context) {
			this.tS(context);
			this.mG();
		}
		public virtual void tS(cra context) {
			base.tQ(context);
			a = pf.vQ(((YpO)this).f.cl("IncludeCustomFields"), true);
			base.g = "get";
			((YpO)this).o = "/";
		}
		public virtual void mG() {
			this.ma();
			this.g();
			if( a ) {
				this.p.pe(this.r);
				this.p.td(((YpO)this).o);
				this.p.ti(base.g);
				this.C(this.din, this.dii, this, this.p);
			}
			this.mz();
		}
		public virtual void g() {
			var schemas = this.I();
			string schema = (string)(schemas.L(this.dik.ToLower()));
			if( !pf.DY(schema) ) {
				try {
					var reader = new uX(((YpO)this).f, (Mr)(null));
					var rows = reader.X(reader.E(schema));
					var enumerator = rows.GetEnumerator();
					try {
						while( enumerator.MoveNext() ) {
							var row = enumerator.Current;
							var type = row.id("info:type");
							// Rows with a null info:type, or a type that cvL.M does not match to
							// data or input, are skipped.
							if( ((type != null) && (cvL.M(type, "data") || cvL.M(type, "input"))) ) {
								var column = new YpJ(row.id("info:name"), dik, ((YpO)this).f.Qr(), ((YpO)this).f.QF());
								this.D(row, column);
								this.C.Add(column);
							}
						}
					} finally {
						if( enumerator != null ) {
							enumerator.Dispose();
						}
					}
				} catch( global::System.Exception ) {
				}
			}
		}
		/// <summary>
		/// Copies the info: and other: attributes of a schema row onto the column, each through a
		/// pf helper with a second value such as "string" for info:datatype and -1 for
		/// info:columnsize. Every other:* attribute is then also stored on the column through u.
		/// </summary>
		public virtual YpJ D(cQJ row, YpJ column) {
			column.x = pf.vQ(row.id("info:iskey"), false);
			column.r = pf.vb(row.id("info:datatype"), "string");
			column.djk = pf.vb(row.id("info:description"), "");
			column.dji = pf.vQ(row.id("info:filterable"), false);
			column.djh = pf.vb(row.id("other:internalname"), "");
			column.djj = pf.vb(row.id("other:filtername"), "");
			column.C = pf.vb(row.id("other:aggregate"), "");
			column.djm = pf.vM(row.id("info:columnsize"), -1);
			column.djc = pf.vQ(row.id("info:isreadonly"), false);
			column.djd = pf.vQ(row.id("info:required"), false);
			column.djl = pf.vb(row.id("info:references"), "");
			column.d = pf.vb(row.id("info:values"), "");
			column.dje = pf.vH(row.id("info:type"), "input");
			column.E = pf.vb(row.id("info:precision"), "");
			column.j = pf.vb(row.id("info:scale"), "");
			var names = row.im("other:*");
			foreach( string name in names ) {
				column.u(name, row.id(name));
			}
			var result = column;
			return result;
		}
		public virtual cvn I() {
			var result = new cvn();
			return result;
		}
		/// <summary>
		/// For each column, M(), w() or X() is set from dik, Qr() or QF() when pf.DY holds for it.
		/// The column's properties are then written into L with jS, followed by one dU call per
		/// column.
		/// </summary>
		public virtual void mz() {
			var enumerator = C.I();
			try {
				while( enumerator.MoveNext() ) {
					var column = enumerator.get_Current();
					if( pf.DY(column.M()) ) {
						column.A(this.dik);
					}
					if( pf.DY(column.w()) ) {
						column.f(((YpO)this).f.Qr());
					}
					if( pf.DY(column.X()) ) {
						column.y(((YpO)this).f.QF());
					}
					((YpO)this).L.jS("TableName", column.M());
					((YpO)this).L.jS("BaseSchemaName", column.w());
					((YpO)this).L.jS("BaseCatalogName", column.X());
					((YpO)this).L.jS("IsKey", "" + column.I());
					((YpO)this).L.jS("IsReadOnly", "" + column.f());
					((YpO)this).L.jS("IsRequired", "" + column.L());
					((YpO)this).L.jS("IsHidden", "" + column.gp());
					((YpO)this).L.jS("ColumnName", column.k());
					((YpO)this).L.jS("DataTypeName", column.o());
					((YpO)this).L.jS("IsPseudoColumn", "" + column.n());
					((YpO)this).L.jS("other:internalname", column.y());
					((YpO)this).L.jS("other:filterable", "" + column.J());
					((YpO)this).L.jS("other:filtername", column.R());
					((YpO)this).L.jS("other:aggregate", column.u());
					((YpO)this).L.jS("Description", column.D());
					((YpO)this).L.jS("Values", column.g());
					((YpO)this).L.jS("References", column.A());
					((YpO)this).L.jS("NumericPrecision", column.gg());
					((YpO)this).L.jS("NumericScale", column.gI());
					// ColumnSize is written only when Z() exceeds -1, so a column with -1 carries
					// no ColumnSize entry at all.
					if( column.Z() > -1 ) {
						((YpO)this).L.jS("ColumnSize", "" + column.Z());
					}
					// Extra entries from gf() are written after the fixed ones, under their own
					// keys.
					var keys = column.gf().T();
					while( keys.tm() ) {
						var key = (string)(keys.tt());
						((YpO)this).L.jS(key, (string)(column.gf().L(key)));
					}
					((YpO)this).L.dU();
				}
			} finally {
				// The enumerator is disposed even when a jS call throws partway through a column.
				if( enumerator != null ) {
					((global::System.IDisposable)enumerator).Dispose();
				}
			}
		}
	}
}
