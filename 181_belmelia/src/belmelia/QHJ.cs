/*
 * Adapts the JSON row writer so that rows become array items under a Collection(p.GOutput)
 * context. It also rebuilds the property map from w.f's entries and records the outcome in the
 * response's statuscode.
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
	internal sealed class QHJ : QHS { 

		public override void OJ(QdI context) {
			base.OJ(context);
			
			// With a false, rows join the array that Nl opens and Oa closes, rather than each row
			// getting its own callback and $entity context.
			a = false;
			this.J = "Collection(" + this.p + "." + ((QHN)this).G + "Output)";
			if (((QHN)this).w != null)
			{
				this.v.Clear();
				for (int i = 0; i < ((QHN)this).w.f.F(); i++)
				{
					QUU prop = (QUU) ((QHN)this).w.f.p(i);
					string propName = prop.v;
					string outputName = prop.B;// output qualified name
					if (rH.Le(outputName))
					{
						outputName = prop.v;
					}
					string edmType = prop.C;
				    
					this.v.F(propName.ToLower(), new QHl.ll (outputName, edmType));
				}
			}
		}
		public override void Of(QdI context) {
			// Status 204 replaces the base output only when all of these hold: cwa is false, w is
			// set, w.f is null or its F() is zero, and B counts no written rows.
			if (cwa || ((QHN)this).w == null || (((QHN)this).w.f != null && ((QHN)this).w.f.F() != 0) || this.B > 0)
			{
				base.Of(context);
			}
			else
			{
				QQp response = context.k("_response");
				if (response != null)
				{
					response.gQ("statuscode", "" + 204);
				}
			}
		}
		protected internal override void Ny(QdI context, bool failed) {
			QQp response = context.k("_response");			
			if (response != null)
			{
				if (failed)
				{
					response.gQ("statuscode", "400");
				}
				else
				{
					response.gQ("statuscode", "200");
				}
			}
		}
	}
}
