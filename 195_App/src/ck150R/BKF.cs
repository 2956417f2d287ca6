/*
 * Describes an operation, in its EJ info text, that closes open HTTP connections; Pt passes the
 * required connectionid input unchanged to BKL.x.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using evdefen.core;
using evdefen.core.xml;
using evdefen.provider;
using evdefen.util;

namespace ck150R {
	internal class BKF : xD {
		
		public string EJ(){
			string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return info;
		}
		public void Pt(BDr input){
			BKL.x(input.GC("connectionid"));
		}
	}
}
