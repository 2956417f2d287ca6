/*
 * Forwards every call it overrides to the waI returned by response.h(), passing the arguments
 * through unchanged and returning that object's result. h() is called again on every call, so each
 * call goes to whatever object h() returns at that moment rather than to one captured at
 * construction.
 */
using ralvetro;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace ralvetro {
//
// Web Contract wrapper
//

internal sealed class wYa : waI {
	private wjB response=null;
    private string separator="_";
	/// <summary>
	/// Stores only the response; a null response makes every forwarded call throw a
	/// NullReferenceException when h() is invoked.
	/// </summary>
	public wYa(wjB response) {
		this.response = response;
	}

	public override void Ay( string key , string val) {
        waI o = response.h();
        o.Ay(key,val);
	}

	public override void mo( waI dv) {
        waI dw = response.h();
        dw.mo(dv);
	}

    public override void Ng( string key , string val) {
		waI o = response.h();
		o.Ng( key , val );
	}

	public override void mQ( string text) {
		waI dw = response.h();
		dw.mQ( text );
	}

	public override void rN() {
		waI o = response.h();
		o.rN();
	}

	public override waI NH( string key , bool fg) {
		waI o = response.h();
		waI node = o.NH( key,  fg );
		return node;
	}

	public override void Nk( waI node , bool fg) {
		waI o = response.h();
		o.Nk( node , fg );
	}

	public override string Nw( string key , bool fg) {
		waI o = response.h();
		string result = o.Nw( key , fg );
		return result;
	}

	public override string Po( string key , bool fg , int enc) {
		waI o = response.h();
		string result = o.Po( key , fg , enc );
		return result;
	}

	public override int Nx( string key , bool fg) {
		waI o = response.h();
		int result = o.Nx( key , fg );
		return result;
	}

	public override wzz Nf( string key , bool fg) {
		waI o = response.h();
		wzz result = o.Nf( key , fg );
		return result;
	}

	public override string Nm( string key , bool fg) {
		waI o = response.h();
		string result = o.Nm( key , fg );
		return result;
	}

	public override mXc rA() {
		waI o = response.h();
		mXc result = o.rA();
		return result;
	}

	public override string mg(string key) {
		waI o = response.h();
		string result = o.mg( key );
		return result;
	}

	public override mXh rs() {
		waI o = response.h();
		mXh result = o.rs();
		return result;
	}

    public override wzz Nr( string key , bool val) {
      waI o = response.h();
      wzz result = o.Nr( key , val );
      return result;
    }

    public override void Al( string key , string val) {
		waI o = response.h();
		o.Al( key , val );
	}

    public override bool NE( string key , string val) {
		waI o = response.h();
		bool hn = o.NE( key , val );
		return hn;
	}

	public override void Nz( string key , string val) {
		waI o = response.h();
		o.Nz( key , val );
	}

	public override void Ac( string key , string val) {
		waI o = response.h();
		o.Ac( key , val );
	}

	/// <summary>
	/// This overload forwards a wzz list instead of a string value.
	/// </summary>
	public override void Ac( string key , wzz wg) {
		waI o = response.h();
		o.Ac( key , wg );
	}

	public override void mH( mXc ro) {
		waI o = response.h();
		o.mH( ro );
	}
}

}
