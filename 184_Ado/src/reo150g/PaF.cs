/*
 * Holds two public strings, r and l. The parameterless constructor leaves both null.
 */
using System;



using MelmeTro;



using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;



namespace reo150g {
    internal sealed class PaF  {

public String r, l;

		public PaF() {}

		public PaF(String rValue, String lValue) {r=rValue;l=lValue;}

	}
}
