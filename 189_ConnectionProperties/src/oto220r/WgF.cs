/*
 * Carries one queued event from WgC to Wgo: the name in x, extended data in r, base URI in A, wrap
 * data in E, default wrap data in d and an optional context in v.
 */
using System.Data.Common;

namespace oto220r
{
internal sealed class WgF {
	public WPN r;
	public WPN E;
	public WPN d;
	public dL A;
	public string x = "";
	public JJV v = null;
	public WgF(string name, WPN extData, dL baseUri, WPN wrapData, WPN defaultWrapData) {
		r = extData;
		x = name;
		A = baseUri;
		this.E = wrapData;
		d = defaultWrapData;
	}
	
	public WgF(string name, WPN extData, dL baseUri, WPN wrapData, WPN defaultWrapData, JJV context) {
		r = extData;
		x = name;
		A = baseUri;
		this.E = wrapData;
		d = defaultWrapData;
		v = context;
	}
}

}
