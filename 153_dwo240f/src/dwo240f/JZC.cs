/*
 * Rewrites the jwt_cert_store_type input before running another operation. "GOOGLEJSON" becomes
 * "PEMKEY_FILE" and "GOOGLEJSONBLOB" becomes "PEMKEY_BLOB", and each also sets use_google_json_key
 * to "true". Other values pass through, and the operation runs with the rewritten item.
 */
using System;
using MelmeTro;
using HZ;

namespace dwo240f
{
	internal class JZC : VB {
		public static String a = "<ns prefix='ggl' name='http://www.melmetro.com/ns?GoogleauthOps/v1/' />";

		public static void U(RSBContext context, RSBOperation operation) {
			RSBItem input = context.CreateItem();

			LA.bP(context.GetInputItem(), input, false);
			
			var storeType = input.GetAttr("jwt_cert_store_type");
			
			if(LA.NL(storeType, "GOOGLEJSON")) {
				input.SetAttr("jwt_cert_store_type", "PEMKEY_FILE");
				input.SetAttr("use_google_json_key", "true");
			} else if (LA.NL(storeType,"GOOGLEJSONBLOB")) {
				input.SetAttr("jwt_cert_store_type", "PEMKEY_BLOB");
				input.SetAttr("use_google_json_key", "true");
			}			
			
			context.Call(operation, input);
		}
	}
}
