/*
 * Writes the service document as JSON. V runs once, before the first entry, and writes the header
 * from OU. Each call to Iz appends one entry for an accepted set. The inherited Of then writes the
 * closer from Bz. The header, the entries and the closer each take one of three shapes, chosen by
 * comparing cvt with QHN's fields.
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
	internal sealed class QHc : QHx { 

		public override void Iz(QdI context, QQp props) {
			if (!this.cvu)
			{
				this.V(context);
			}
			
			// A set is skipped when props is missing, when rH.Le holds for the name, or when QUO.M
			// matches the kind against FunctionImport. OI still runs after a skipped set.
			if (props == null || rH.Le(props.o("odata:name")) || QUO.M(props.o("odata:kind"), "FunctionImport"))
			{			
			}
			else
			{		
				// setCount puts a comma before every entry except the first, so three sets produce
				// two separators.
				if (this.setCount > 0)
				{
					this.R.BK(",");
				}
				
				if (this.cvt > QHN.v)
				{
					this.R.BK("{\"name\":\"" + QHF.F(props.o("odata:name")) + 
					 "\",\"kind\":\"" + QHF.F(props.o("odata:kind")) + 
					 "\",\"url\":\"" + QHF.F(rH.Lp(props.o("odata:name"))) + "\"}");
				}
				else if (this.cvt > QHN.H)
				{
					this.R.BK("{\"name\":\"" + QHF.F(props.o("odata:name")) + 
					 "\",\"url\":\"" + QHF.F(rH.Lp(props.o("odata:name"))) + "\"}");
				}
				else
				{
					this.R.BK("\"" + QHF.F(rH.Lp(props.o("odata:name"))) + "\"");
				}
				setCount++;
			}
			OI(context);
		}
		protected internal override bool BH() {
			bool r = true;
			return r;
		}
		protected internal override String OT(QdI context) {
			String sTempRes = "application/json;charset=utf-8";
			return sTempRes;
		}
		protected internal override void OU(String title) {
			if (cvt >= QHN.Q)
			{
				this.R.BK("{\"@odata.context\":\"" + base.T + "$metadata" + "\",\"value\":[");
			}
			else if (cvt > QHN.H)
			{
				this.R.BK("{\"odata.metadata\":\"" + base.T + "$metadata" + "\",\"value\":[");
			}
			else
			{
				this.R.BK("{\r\n");
				this.R.BK(QHF.C);
				this.R.BK("\"EntitySets\" : [\r\n");
			}
		}
		/// <summary>
		/// Each branch here must close what the matching OU branch opened. The older shape closes
		/// the array and then two objects.
		/// </summary>
		protected internal override void Bz() {
			if (cvt > QHN.H)
			{
				// json close tag : "]}"
				// add closing tags
				this.R.BK("]}");
			}
			else
			{
				// Close the array for the sets.
				this.R.BK("\r\n]");
				
				// Close the Service Object.
				this.R.BK("\r\n}");
	
				// Close the JSON Data Result
				this.R.BK("\r\n}");	
			}
		}
		
		private int setCount = 0;
		public QHc() {
		}
	}
}
