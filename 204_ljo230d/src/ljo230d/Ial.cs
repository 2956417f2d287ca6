/*
 * Deletes entities: nn runs the base setup with operation code 3, so requests carry no body. It
 * then either deletes one entity by id directly or sends all rows through the batch path, with
 * DELETE as the default method. For each batched row, X also records the key values in q, which lj
 * passes on with the results.
 */
using System;
namespace ljo230d {
	internal class Ial : IaF {
		public string P() {
			string value="";
			return value ;
		}
		public new void P(uWB statement) {
			nO(statement);
			nn(statement);
		}
		public override void nn(uWB statement) {
			base.r(statement,(CHN) 3);
			CxH query=(CxH) statement.Aj("query");
			dws.lq("useidurl",string.Concat((object) dwv)) ;
			uCl schema=IaI.u(dxa,statement,dws,query.K().Wn().g(),query.K().x(),true) ;
			string id;
			// The direct path runs only when query.o() exists and its x() is null, and a non-empty
			// m replaces the computed id. Known not-found messages are rethrown as CYm and
			// anything else unchanged; on success one affected row is reported.
			bool condition = query.o() == null || query.o().x() != null;
			if (!condition) {
				query.o().WD();
				id=base.m(query.o().Wb(),schema,this.J()) ;
				dws.lq("id",!vE.qq(this.m) ? this.m : id) ;
				this.Y(dws) ;
				c(dws,schema) ;
				try {
					this.uu((Wl) new IDo(),(CCr) null) ;
				}
				catch (Fa ex) {
					condition=!vE.nc(ex).Contains("Resource not found for the segment") && !vE.nc(ex).Contains("The specified entity does not exist.") && !vE.nc(ex).Contains("Resource could not be discovered.") && !vE.nc(ex).Contains("Id is malformed.");
					if (!condition) {
						throw new CYm(vE.nc(ex)) ;
					}
					throw;
				}
				statement.qW("@affectedrows","1") ;
				statement.nk() ;
			}
			else {
				c(statement) ;
			}
		}
		protected internal override string bf() {
			string method=vE.pm(dws.OC(""),"DELETE") ;
			return method;
		}
		protected internal override void lj(Hz connection , ICF[] results) {
			base.I(((IaI) this).f,connection,dxu,results,dwv,q) ;
		}
		protected internal override void X(int index , string contentType , IDS batch , HB reader , HH mapping , string url) {
			ICF row=IaI.J(((IaI) this).f,reader,mapping) ;
			string id=s(dxt,dxw,this.J(),false,row,"") ;
			base.X(index,contentType,batch,reader,mapping,vE.pm(url,id + by())) ;
			IIQ keys=new IIQ() ;
			IIr enumerator;
			string key;
			string column;
			string value;
			// With dwv set, the key is just the Id. Otherwise each mapped column found in the
			// reader by its lowercase name, with a non-null value, is recorded.
			bool condition = !dwv;
			if (!condition) {
				condition=id == null;
				if (!condition) {
					keys.N((object) "Id",(object) id) ;
				}
			}
			else {
				enumerator=dxu.F() ;
				while (enumerator.DE()) {
					key=(string) enumerator.DC() ;
					column=dxu.o(key) ;
					condition=reader.Rt(column.ToLower()) <= -1 ;
					if (!condition) {
						value=reader.Rv(reader.Rt(column.ToLower())) ;
						condition=value == null ;
						if (!condition) {
							keys.N((object) column,(object) value) ;
						}
					}
				}
			}
			q.Add((object) keys) ;
		}
		protected internal string m="";
		protected internal IIv q=new IIv();
	}
}
