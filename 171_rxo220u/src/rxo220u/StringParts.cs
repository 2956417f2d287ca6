/*
 * Groups four public strings that start as "" and are never null until a caller assigns them.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;


namespace rxo220u
{
	internal class StringParts
	{
	    public string			First;
		public string			Second;
		public string			Third;
		public string 			Fourth;

		public StringParts(){
			First 	= "";
			Second 	= "";
			Third 	= "";
			Fourth	= "";
		}
	}
}
