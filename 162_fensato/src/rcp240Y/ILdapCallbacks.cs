/*
 * CsN implements these callbacks and passes itself to new eRR. In CsN, only py, which marks a bind
 * successful on result code 0, and mg, which stores the found entry's dn, have bodies; the rest
 * are empty.
 */
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal interface ILdapCallbacks
{
	
	void mg(int messageId, string dn);
	void mK(int messageId, string dn);
	void ww(string text, int code, string detail);
	void mQ(int messageId, string dn);
	void mH(int messageId, string dn);
	void py(int messageId, string dn, int resultCode, string description);
	void we(int messageId, string dn, string value);
	void DD(int messageId, string dn, int resultCode, string description, bool[] flags);
	void mv(int messageId, string dn);
	void f(int messageId, string dn, int resultCode, string description, string name, byte[] data);
	void Nx(string text);
	void wB(string first, string second, string third);
	void Dp(string first, string second, string third, string fourth, string fifth);
	void Dx(string first, string second, string third, int code, string fifth);
	
}
}
