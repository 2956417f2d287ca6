/*
 * Lists what the server at the given address returns: Pt builds its own aa client instead of
 * inheriting one, and applies the static BKm helpers to it for setup (F), the request URL (p with
 * BKm.r) and M after the request. The response text is parsed with one mapping, so each /name
 * value becomes a tablename output.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using evdefen.core;
using evdefen.core.xml;
using evdefen.provider;
using evdefen.util;

namespace ck150R {
	internal class BKa : xD {
		private BDr item;
		public void Pt(BDr input){
			item = input;
			aa client = new aa();
			BoB parser = new BoB(item);
			BTP mappings = new BTP();
			BKm.F(item,client);
			// When BHF.M() is false, BHF.ys runs and the client is told to use the platform HTTP
			// client; this must happen before the request is built.
			if (!BHF.M()){
				BHF.ys(item,null);
				client.qs("UsePlatformHTTPClient=true");
			}
			try {
				client.qd(BKm.p(item.GC("server"), BKm.r));
				client.qm(client.F());
				BKm.M(item,client);
				string response = BHF.sl(client.V());
				// Only /name is mapped, and the parser is given "/" as its root path.
				mappings.EE("/name", "tablename");
				parser.p(mappings,"/",false);
				parser.e(response);
				parser.g();
			} catch (System.Exception ex){
				BKm.F(item,client,ex);
				throw new BHW(ex);
			}
		}
		
		public string EJ() {
			string info = GetInfo();
			return info;
		}
		protected internal virtual string GetInfo(){
			string info = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>" + BKm.f + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=server                desc='The address of the Couchbase server.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
			return info;
		}
	}
}
