/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
using System.Data.Common;
using System.Resources;
using System.Xml.XPath;

namespace ZenraRa {
	public class OdbcAdapter {

		public OdbcAdapter() {
		}
	}
}
