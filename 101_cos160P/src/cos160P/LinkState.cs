/*
 * Holds a link name and value, both empty until set; one is created for each bulk insert.
 */
using System;
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cos160P {
	internal sealed class LinkState {
		public String LinkName="";
		public String LinkValue="";
	} //LinkState
}
