/*
 * Inserts entities: nn runs the base setup with operation code 4. When base.y is false it takes
 * the single-insert path through y. Otherwise it turns off If-Match headers and batches rows, with
 * POST as the default method and bodies built for insert.
 */
using System;
namespace ljo230d {
	internal class Iav : IaF {
		internal new uav<string,uNu> y=new uav<string,uNu>();
		protected internal new string P="" ;
		protected internal string K="" ;
		protected internal bool dxz=true;
		protected internal string dya;
		protected internal string b ;
		protected internal CxH dyb;
		public string e() {
			string value="";
			return value ;
		}
		protected internal override string bf() {
			string method=vE.pm(dws.OC(""),"POST") ;
			return method;
		}
		public override void nn(uWB statement) {
			r(statement,(CHN) 4);
			dyb=(CxH) statement.Aj("query");
			dws.lq("useidurl",string.Concat((object) dwv)) ;
			base.y=C == null || ((Cto) C).g() != null;
			bool condition=base.y ;
			if (!condition) {
				y(statement,y,new IDt(),this.K,P,"","insert",null) ;
			}
			else {
				b=vE.pm(dws.OC("batch_tablehref"),dxw.kb("other:TableHref")) ;
				dwx=false;
				c(statement) ;
			}
		}
		protected internal override void X(int index,string contentType,IDS batch,HB reader,HH mapping,string url) {
			string keyPath=this.uu(reader) ;
			// The row URL is dya when set, else the batch table href b, followed by the key path
			// and a trailing '/' when dxz is set.
			string entityUrl=(!vE.qq(dya) ? dya : b) + keyPath + (dxz ? "/" : "") ;
			base.X(index,contentType,batch,reader,mapping,vE.pm(url,entityUrl)) ;
		}
		protected internal override string tC(string contentType,HB reader,HH mapping) {
			string body=U(contentType,reader,mapping,true) ;
			return body;
		}
		/// <summary>
		/// For XML content, sets RepeatPath on dws before each batch is sent.
		/// </summary>
		protected internal override void bp() {
			uCl schema=IaI.u(dxa,((IaI) this).f,dws,C.Wn().g(),C.x(),true) ;
			string contentType=this.F((uNN) schema);
			bool condition=!contentType.Contains("xml") ;
			if (!condition) {
				dws.lq("RepeatPath","/entry/content/properties") ;
			}
		}
	}
}
