/*
 * Turns query rows into batched HTTP requests: r picks the target C and the batch size P, c
 * gathers the table href and opens a connection, and ExecuteBatches streams reader rows into IDS
 * batches. Each row goes through X, which builds its headers with Y and, when f is set, its body
 * through tC and K. Each full or final batch goes out through SendBatch, and its results go
 * through lj. Subclasses supply the HTTP method through bf, per-row URLs through X and pre-send
 * settings through bp.
 */
using System;
namespace ljo230d {
	internal class IaF : IaI, Wl {
		protected internal CQS C;
		protected internal uCl dxw;
		private bool hasTestFile;
		private string batchTableHref;
		public void RD(uWB statement){nO(statement);nn(statement);}
		public virtual void nn(uWB statement) {
		}
		/// <summary>
		/// Codes 6, 4 and 3 each take C from a different part of the query, and code 3 also clears
		/// f so rows carry no body. r must run before c, which reads C, P and dxw.
		/// </summary>
		protected internal virtual void r(uWB statement , CHN operation) {
			base.f = statement;
			CxH query=(CxH) statement.Aj("query");
			bool condition = !(operation == (CHN) 6);
			if (!condition) {
				C=query.KP();
			}
			else {
				condition=!(operation == (CHN) 4);
				if (!condition) {
					C=query.a();
				}
				else {
					condition=!(operation == (CHN) 3);
					if (!condition) {
						C=query.o();
						f=false;
					}
				}
			}
			// P = 0, the default, means no row limit per batch.
			P=dxa.pI("batchsize",0);
			dxw=IaI.u(dxa,statement,dws,C.Wn().g(),C.x(),true);
		}
		protected internal virtual void c(uWB statement) {
			hasTestFile=!vE.qq(dxa.ER("HTTPTestFile"));
			batchTableHref=vE.pm(dws.OC("batch_tablehref"),dxw.kb("other:TableHref"));
			string tableName=dxw.N() ;
			this.K(tableName,statement,dxt,dxu,dxv);
			Hz connection=dxa.tW();
			ExecuteBatches(connection);
		}
		private void ExecuteBatches(Hz connection) {
			HB reader=null ;
			HH mapping=null ;
			System.Exception error ;
			bool hasRoom ;
			uCl schema ;
			string contentType ;
			IDS batch ;
			int rowIndex ;
			string tableName ;
			bool condition ;
			try {
				// The mapping's first columns depend on C's type, with Coa as the fallback cast;
				// failures here surface as lW.
				reader=connection.F(new Col(Hl.Ke(C))) ;
				condition=!((object) C is CtJ);
				if (!condition) {
					mapping=new HH(reader,((CtJ) C).x().WD(),((CtJ) C).x().WD(),C.Wn(),(Dv) dxa) ;
				}
				else {
					condition=!((object) C is Cto);
					if (!condition) {
						mapping=new HH(reader,((Cto) C).g().WD(),C.WD(),C.Wn(),(Dv) dxa) ;
					}
					else {
						mapping=new HH(reader,((Coa) C).K().WD(),C.WD(),C.Wn(),(Dv) dxa) ;
					}
				}
			}
			catch (System.Exception ex) {
				error=ex ;
				throw new lW(Imz.K(error)) ;
			}
			hasRoom=true ;
			schema=IaI.u(dxa,base.f,dws,C.Wn().g(),C.x(),true) ;
			contentType=this.F((uNN) schema) ;
			batch=CreateBatch() ;
			rowIndex=0 ;
			// Example with P = 2 and three rows: rows 1 and 2 fill a batch, which is sent when row
			// 3 is read; row 3 starts a new batch, which is sent when RG returns false. With no
			// rows, nothing is sent.
			while (reader.RG()) {
				while (hasRoom) {
					X(rowIndex,contentType,batch,reader,mapping,"") ;
					hasRoom=(rowIndex=rowIndex + 1) < P || P == 0 ;
					condition=!reader.RG() ;
					if (!condition) {
						condition=hasRoom ;
						if (!condition) {
							this.SendBatch(base.f,connection,batch) ;
							batch=CreateBatch() ;
							hasRoom=true ;
							rowIndex=0 ;
						}
					}
					else {
						this.SendBatch(base.f,connection,batch) ;
						batch=null ;
						break ;
					}
				}
			}
			// Mapped column values containing '#temp' after their first character are passed to
			// CYB.s on a connection from dxa.tW(); failures surface as lW.
			for (int i=0; i < mapping.k.Length; i++) {
				tableName=reader.Rv(mapping.p[i]) ;
				condition=tableName == null || !(tableName.ToLower().IndexOf("#temp") > 0) ;
				if (!condition) {
					try {
						CYB.s(dxa.tW(),tableName) ;
					}
					catch (System.Exception ex) {
						error=ex ;
						throw new lW(error) ;
					}
				}
			}
		}
		protected internal virtual string bf() {
			string method="";
			return method ;
		}
		protected internal virtual void lj(Hz connection,ICF[] results) {
			I(base.f,connection,dxu,results,dwv,null) ;
		}
		protected internal virtual void X(int index , string contentType , IDS batch , HB reader , HH mapping , string url) {
			string keyPath=this.uu(reader) ;
			string body="" ;
			Car<IaB> headers;
			string etag;
			bool condition = !f;
			if (!condition) {
				body=tC(contentType,reader,mapping) ;
			}
			headers=this.Y(index,contentType,batch.c() + keyPath) ;
			condition=!dwx ;
			if (!condition) {
				// The etag column is looked up only on a batch's first row and kept in etagIndex
				// for later rows; without a value, If-Match is '*'.
				condition=index != 0 || !(reader.Rt("etag") > -1) ;
				if (!condition) {
					etagIndex=reader.Rt("etag") ;
				}
				etag="" ;
				condition=etagIndex <= -1 ;
				if (!condition) {
					etag=reader.Rv(etagIndex) ;
				}
				etag=uc(etag) ;
				headers.Add(new IaB("If-Match",!vE.qq(etag) ? etag : "*")) ;
			}
			batch.T(index,body,url,headers) ;
		}
		/// <summary>
		/// Content-ID counts from 1, so index 0 gets '1'. Cookie and X-CSRF-Token are added only
		/// when A is set; accept is XML only for exactly 'application/atom+xml', otherwise JSON.
		/// </summary>
		protected internal virtual Car<IaB> Y(int index,string contentType,string host) {
			Car<IaB> headers=new Car<IaB>();
			headers.Add(new IaB("Host",host)) ;
			headers.Add(new IaB("Accept-Encoding","gzip, deflate")) ;
			Car<IaB> result;
			bool condition = !f;
			if (!condition) {
				headers.Add(new IaB("Content-Type",contentType)) ;
			}
			headers.Add(new IaB("Content-ID",vE.op(index + 1))) ;
			condition=!A;
			if (!condition) {
				headers.Add(new IaB("Cookie",dxa.ER("_sapcookie"))) ;
				headers.Add(new IaB("X-CSRF-Token",dxa.ER(""))) ;
			}
			condition = !f;
			if (!condition) {
				condition=!contentType.Equals("application/atom+xml") ;
				if (!condition) {
					headers.Add(new IaB("accept","application/atom+xml,application/atomsvc+xml,application/xml")) ;
				}
				else {
					headers.Add(new IaB("accept","application/json")) ;
				}
			}
			result=headers;
			return result ;
		}
		protected internal virtual string tC(string contentType,HB reader,HH mapping) {
			string body=this.K(contentType,reader,mapping,false,true) ;
			return body;
		}
		protected internal virtual string U(string contentType,HB reader,HH mapping,bool isInsert) {
			string body=this.K(contentType,reader,mapping,isInsert,true) ;
			return body;
		}
		/// <summary>
		/// The action is 'update' for Coa, 'insert' for Cto, and empty otherwise; a non-empty
		/// payload with an XML content type gets an XML declaration prepended.
		/// </summary>
		protected internal virtual string K(string contentType,HB reader,HH mapping,bool isInsert,bool flag) {
			string action="" ;
			string payload;
			string result;
			bool condition = !((object) C is Coa);
			if (!condition) {
				action="update";
			}
			else {
				condition=!((object) C is Cto);
				if (!condition) {
					action="insert";
				}
			}
			payload=p(reader,contentType,this.J(),dxv,dxt,dxu,mapping,"","",action,isInsert,flag) ;
			condition=vE.qq(payload) || !contentType.Contains("xml");
			if (!condition) {
				payload="<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
			}
			result=payload;
			return result;
		}
		/// <summary>
		/// Each send overwrites batchid, postdata and the related parameters on the shared dws;
		/// continueonerror is 'true' unless dxi is set, and bp runs just before execution.
		/// </summary>
		private void SendBatch(uWB statement,Hz connection,IDS batch) {
			dws.lq("batchid",batch.d()) ;
			dws.lq("postdata",batch.ToString()) ;
			dws.lq("continueonerror",dxi ? dxa.ER("ContinueOnError") : "true") ;
			this.Y(dws) ;
			dws.lq("parentType","Singleton") ;
			bp() ;
			ICF[] results=statement.qS((Wl) new IDK(),dws) ;
			lj(connection,results) ;
		}
		/// <summary>
		/// The HTTP method comes from bf, which is empty here and overridden by the subclasses.
		/// </summary>
		private IDS CreateBatch() {
			IDS batch=new IDS(hasTestFile) ;
			batch.x(batchTableHref) ;
			batch.L(bf()) ;
			batch.o(dxi) ;
			IDS result=batch;
			return result;
		}
		protected internal virtual void bp() {
		}
		public string vS() {string value=null;return value;}
		protected internal bool y=false;
		protected internal bool f=true;
		protected internal int P=0;
		protected internal uav<string,IQS> dxt=new uav<string,IQS>();
		protected internal uav<string,string> dxu=new uav<string,string>();
		protected internal IDJ dxv=new IDJ();
		private int etagIndex=-1;
	}
}
