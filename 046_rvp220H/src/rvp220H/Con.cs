/*
 * Streams items as an Atom feed. The feed start tag is written on the first kN, RG or Na and
 * declares every namespace prefix found on the feed item and the first item, so the namespaces map
 * must be filled before the closing ">". Each item is serialized by Ieg and flushed straight away
 * through Flush.
 */
using System;
using System.Data.SqlClient;
namespace rvp220H {
	internal sealed class Con:CuZ,eFn {
		private void WriteHeader(IlQ f, CZM X) {
			started = true;
			buffer.sw("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			buffer.sw("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			buffer.sw("");
			buffer.sw("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
			namespaces.l("rsb","xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
			buffer.sw("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
			namespaces.l("x","xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
			namespaces.l("dc","xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
			// The feed item is fetched from f only once; its sN map entries are declared through
			// namespaceWriter unless the prefix is already in namespaces.
			if(null != f && null == feedItem)feedItem = f.b();
			if(null != feedItem){
				feedItem.ct("rss:generator",Ctt.l("MelmeTro - http://www.melmetro.com"));
				ICb j = feedItem.sN();
				ICI keys = Ctt.Ol(j);
				while(keys.Zv()){
					string key = (string)keys.sZ();
					string value = (string)j.A(key);
					namespaceWriter.F(key,value);
					if(null == this.namespaces.A(key)){
						this.namespaces.l(key,namespaceWriter.l);
						buffer.sw(" " + namespaceWriter.l);
					}
				}
				AddNamespaces(feedItem);
			}
			if(null != X)AddNamespaces(X);
			buffer.sw(">");
			if(null != operationInfo)buffer.sw(operationInfo.F());
			if(null != feedItem){
				Ieg o = new Ieg(this.namespaces,true,feedItem);
				o.l=true;o.m=false;
				buffer.sw(o.D());
			}
			else buffer.sw("<generator uri=\"http://www.melmetro.com\" version=\"v2\">"+Ctt.l("MelmeTro - http://www.melmetro.com")+"</generator>");
		}
		private void AddNamespaces(CZM aa) {
			ICl cs = aa.cf(null,false);
			for (int A = 0; A < cs.l(); A++) {
				String ns = (string)cs.q(A);
				int et ;
				// Takes the prefix before the first colon, for example "geo" from "geo:lat". rss
				// and already declared prefixes are skipped. A prefix with no URI on the item is
				// bound to the fixed anonymous namespace. Names without a colon only make sure x
				// is declared.
				if ((et = ns.IndexOf(':')) != -1) {
					String ex = ICY.F(ns,0,et);
					if ((!ex.Equals("rss")) && (null==this.namespaces.A(ex))) {
						String ey = aa.jG(ex);
						if (null != ey) {
							namespaceWriter.F(ex,ey);
							this.namespaces.l(ex,namespaceWriter.l);
							buffer.sw(" " + namespaceWriter.l);
						}
						else {
							this.namespaces.l(ex,"xmlns:" + ex + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
							buffer.sw(" xmlns:" + ex + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
						}
					}       
				} else				 
					if (null==this.namespaces.A("x")) {
						this.namespaces.l("x","xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
						buffer.sw(" xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
					}
			}
		}
		public void kN(IlQ f,CZM r) {
			if(!started) {
				this.WriteHeader(f,r);
				started = true;
			}
			// Items are serialized with the shared namespaces map, so prefixes declared on the
			// feed tag are reused rather than redeclared.
			Ieg eb = new Ieg(this.namespaces,false,r);
			eb.l = true;
			buffer.sw(eb.D());
			Flush(f);
		}
		public void RG(IlQ f) {
			if(!started) {
				this.WriteHeader(f,null);
				started = true;
			}
			buffer.sw("</feed>\n");
			Flush(f);
		}
		/// <summary>
		/// Output goes to T when set, otherwise to c.Q. The buffer is reset after each write, so
		/// each flush sends only text added since the last one. Any failure is rethrown as SFC.
		/// </summary>
		private void Flush(IlQ c) {
			try {
				byte[] bb = null;
				CoY d = this.T;
				bb = CZa.q(buffer.ToString());
				if(null==d && c.Q != null) d = c.Q;
				if(null != d) {
					d.ji(bb);
					d.si();
				}
				buffer = new ICu();
			}
			catch(System.Exception e) {
				throw new SFC("rsb:atom_repsonse","Unable to write an ATOM feed to the response stream." + 
					"The write failed because of the following error."+CWu.u(e));
			}
		}
		public void Na(IlQ f,SFC sfc) {
			string message = "";
			message += sfc.H();
			// When the error arrives before any output, the feed item's title and description are
			// set to the error code so the header carries it.
			if(!started) {
				if(null != f && null == feedItem)feedItem = f.b();
				if(null != feedItem){
					feedItem.ck("rss:title","Error code: " + sfc.H());
					feedItem.ck("rss:description","Error : " + sfc.H());
				}
				this.WriteHeader(f,null);
				started = true;
			}
			buffer.sw("<rsb:ecode>" + Ctt.l(sfc.g()) + "</rsb:ecode>");
			buffer.sw("<rsb:emessage>" + Ctt.l(message) + "</rsb:emessage>");
			Flush(f);
		}

		/// <summary>
		/// operationInfo comes from the top of f.Y.fmj when it has entries, otherwise from f.Y.n by
		/// the item's _opname. It reaches the output only if RB runs before the header is written.
		/// </summary>
		public void RB(IlQ f) {
			if(null == feedItem)feedItem = f.b();
			if(f.Y.fmj.I() > 0){
				IeI b1 = (IeI)f.Y.fmj.e();
				if(null != b1)operationInfo = b1.S();
			}
			else {
				string w = feedItem.cL("_opname",false);
				if(null != w)
					operationInfo = (IlK)f.Y.n.A(w);
			}
		}
		private ICu buffer = new ICu();
		private bool started = false;
		private CZM feedItem = null;
		public CoY T = null;
		public bool J = true;
		private Ctu namespaceWriter = new Ctu();
		private ICb namespaces = new ICb();
		private IlK operationInfo = null;
	}
}
