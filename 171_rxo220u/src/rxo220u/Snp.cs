/*
 * Checks a service-account key and passes its private key to target. The key text is parsed
 * directly when isJson is true, or after pO.p otherwise. type, private_key and client_email must
 * exist and must not be rejected by pO.YF after pO.bw, and type must match "service_account". Only
 * then does target receive "PEMKEY_BLOB" through mg, the private key through mq and the e-mail
 * through mt.
 */
using CUpd;
using CUpd.JSON;
using CSUt;
using CSPr;
using CSPK;
using CSQr;
using CSBC;
using CIHt;
 
namespace rxo220u {										
	internal class Snp {								

		private SlV target;									
		private string key;
		private bool isJson;
		
		public Snp(SlV target, string key, bool isJson) {						
			this.target=target;
			this.key=key;
			this.isJson=isJson;
		}

		public void w() {		
			string json;
			cB parser;
			string keyType, privateKey, clientEmail;
			if(isJson) {
				json=key;
			} else {
				json=pO.p(key);							
			}
			parser=new cB();									
			parser.b(true);											   
			parser.A(json);						
			parser.V();										
			if(!parser.v("/json/type") || !parser.v("/json/private_key") || !parser.v("/json/client_email")) {    
				throw SnB.K("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			parser.n("/json/type");								
			keyType=pO.bw(parser.g(), true);					
			parser.n("/json/private_key");
			privateKey=pO.bw(parser.g(), true);
			parser.n("/json/client_email");
			clientEmail=pO.bw(parser.g(), true);
			// Catches fields that exist but hold nothing usable, which the existence check at the
			// start lets through.
			if(pO.YF(keyType) || pO.YF(privateKey) || pO.YF(clientEmail)) {					
				throw SnB.K("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
			}
			if(!pO.QN(keyType, "service_account")) {						
				throw SnB.K("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", keyType);
			}			
			target.mg("PEMKEY_BLOB");						
			target.mq(privateKey);
			target.mt(clientEmail);						
		}
	}
} 
