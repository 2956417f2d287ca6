/*
 * Writes an AtomPub service document in XML from entries passed in one at a time. V runs once, on
 * the first Iz or Of, to fix the base address T and write the header through the virtual OU. Iz
 * adds an element for each entity set and each singleton. Of then closes the document through Bz.
 * QHc overrides these steps to write JSON instead.
 */
using System;
using System.IO.Compression;
using System.Security.Principal;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace belmelia {
	internal class QHx : QHN { 

		public override void Of(QdI context) {
			if (!this.cvu)
			{
				this.V(context);
			}
			this.Bz();
			OI(context);
		}
		public override void Iz(QdI context, QQp props) {
			if (!this.cvu)
			{
				this.V(context);
			}
			// The kind is compared in lower case, so EntitySet and ENTITYSET both produce a
			// collection element. A missing kind or name writes nothing.
			if (props == null || rH.Le(props.o("odata:kind")) || rH.Le(props.o("odata:name")) || !props.o("odata:kind").ToLower().Equals("entityset"))
			{
			}
			else
			{
				u(props.o("odata:name"));
			}
			
			if (props == null || rH.Le(props.o("odata:kind")) || rH.Le(props.o("odata:name")) || !props.o("odata:kind").ToLower().Equals("singleton") || cvt < QHN.Q)
			{
			}
			else
			{
				A("metadata:singleton", props.o("odata:name"));
			}
			
			OI(context);
		}
		protected internal virtual void OU(String title) {
			this.R.BK("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
			this.R.BK("<service xml:base=\"");
			if (title == null)
			{
				title = "Default";
			}
			this.R.BK(this.T);
			this.R.BK("\" ");
			this.R.BK("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
			this.R.BK("xmlns:app=\"http://www.w3.org/2007/app\" ");
			if (cvt >= QHN.Q)
			{
				this.R.BK("xmlns:metadata=\"").BK("http://docs.oasis-open.org/odata/ns/metadata").BK("\" ");
				this.R.BK("metadata:context=\"$metadata\" ");
			}
			this.R.BK("xmlns=\"http://www.w3.org/2007/app\">\r\n");
			
			this.R.BK(QHN.J).BK("<workspace>\r\n");
			this.R.BK(QHN.x).BK("<atom:title>" + title + "</atom:title>\r\n");
		}
		protected internal virtual void u(String name) {
			this.A("collection", name);
		}
		protected internal virtual void A(String tag, String name) {
			this.R.BK(QHN.x).BK("<" + tag + " href=\"");
			this.R.BK(QUO.Y(name));
			this.R.BK("\">\r\n");
			this.R.BK(QHN.c).BK("<atom:title>");
			this.R.BK(QUO.Y(name));
			this.R.BK("</atom:title>\r\n");
			this.R.BK(QHN.x).BK("</" + tag + ">\r\n");
		}
		protected internal virtual void Bz() {
			// add closing tags
			this.R.BK(QHN.J).BK("</workspace>\r\n</service>\r\n");
		}
		protected internal void V(QdI context) {
			// cvu is set first, so later Iz and Of calls skip V and the header is written only
			// once.
			this.cvu = true;
		
			// default to base url
			QQp fs = context.mE();
			this.T = fs.o("rss:link");
		
			if (fs != null && fs.o("odata:link") != null)
			{
			
				this.T = fs.o("odata:link");
				if (this.T == null)
				{
					this.T = "";
				}
				// Everything after the first .rsc is cut, so /data/svc.rsc/Orders becomes
				// /data/svc.rsc/. A version string V from QIS.A then gives /data/svc.rsc/@V/.
				int iIndexService = this.T.IndexOf(".rsc");
				if (iIndexService > -1)
				{
					this.T = QTA.X(this.T, 0, iIndexService+4) + "/";
				}
				String oVersion = QIS.A(QOO.q());
				if (!rH.Le(oVersion))
				{
					this.T = this.T + "@" + oVersion + "/";
				}
			}
			OU(G);
			OI(context);
		}
		protected internal override String OT(QdI context) {
			String res;
			QQp fs = context.mE();
			String fpOutput = fs.o("odata:format");
			// When QUO.F holds for the format value, the Accept header decides the type. An Accept
			// header naming application/xml or application/atom+xml gives plain XML. Any other
			// Accept value, or none, gives the atomsvc+xml type.
			if (QUO.F(fpOutput))
			{
				QQp oHeaders = context.k("");
				String accept = oHeaders.o("Accept");
				if (!QUO.F(accept))
				{
					if ((accept.IndexOf("application/xml") > -1) || (accept.IndexOf("application/atom+xml") > -1))
					{
						res = "application/xml;charset=utf-8";
					}
					else
					{
						res = "application/atomsvc+xml;charset=utf-8";
					}
				}
				else
				{
					res = "application/atomsvc+xml;charset=utf-8";
				}
			}
			else
			{
				if (QTA.c(fpOutput, "xml") || QTA.c(fpOutput, "application/atom+xml"))
				{
					res = "application/xml;charset=utf-8";
				}
				else
				{
					res = "application/atomsvc+xml;charset=utf-8";
				}
			}
			return res;
		}
		
		/// <summary>
		/// Holds the base address that is written into xml:base and that QHc puts in front of
		/// $metadata. It starts empty and is set by V.
		/// </summary>
		protected internal String T = "";
		public QHx() {
		}
	}
}
