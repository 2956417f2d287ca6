/*
 * Runs a named Xero operation. uE reads the Operation parameter, picks one of six handler types
 * for it, fills the shared parameter set and passes the handler, the parameters and itself to
 * method.wD. The nz and nl hooks do nothing here; WcT overrides them to rename keys before the
 * call and after results return. ur relies on the U that uE stores, so uE must run first.
 */
using System;
using System.Windows.Forms;
using MelmeTro;
using evdefen.data.xeroado.oauth;

namespace dxo150r {
//START CLASS DEF
/// <summary>
/// Used to construct settings and call the desired procedure for Stored Procedure calls.
/// </summary>
internal class WcS : jG, cm {
	protected internal WmT U;
	protected internal string P;
	protected internal jG f;

	public string rw() {
		WvZ sb = new WvZ();
		sb.nV("<rsb:info                     desc='Performs the desired stored procedure, setting up the connection first.'>");
		sb.nV("<input name='*'               desc='Inputs may vary for various operations.' />");
		sb.nV("<output name='id'             desc='Id of the returned entity.' />");
		sb.nV("<output name='*'              desc='Entities may be returned with many values.' />");
		
		sb.nV("</rsb:info>");
		return sb.ToString();
	}
	
	public void uE(WmT method) {
		this.P = "";
		
		U = method;
		WBW ioLanguage = method.ii();
		ioLanguage.nx(method.iq());
		
		//get stored procedure name
		this.P = method.ig("Operation");
		//Execute the desired procedure, store results in result set w/ passed on parameters	
		if (WvA.m(this.P, "xeroAuth")) {
			// An unmatched Operation, for example "xeroFoo", throws WEW with that name before any
			// connection value is copied.
			this.f = new WcR();
		} else if (WvA.m(this.P, "xeroGetUserAuthorizationURL")) {
			this.f = new Wcf();
		} else if (WvA.m(this.P, "xeroReceiveData")) {
			this.f = new WcK();
		} else if (WvA.m(this.P, "xeroListAttach")) {
			this.f = new Wcq();
		} else if (WvA.m(this.P, "xeroGetAttach")) {
			this.f = new WcP();
		} else if (WvA.m(this.P, "xeroPostAttach")) {
			this.f = new Wcj();		
		} else {
			throw new WEW("XeroAdoStoredProcedures", "The operation [" + this.P + "] has not been mapped.");
		}

		// Connection values are copied before nz, so the hook can read and rename them.
		WcA.rx(method, ioLanguage);

		nz(ioLanguage);

		method.wD(this.f, ioLanguage, this);
	}
	
	/// <summary>
	/// If uE has not run, U is null and U.@in throws. nl runs before it so that renamed keys are in
	/// place first.
	/// </summary>
	public void ur(WBW ioEx) {
		nl(ioEx);
		U.@in();
	}
	
	protected internal virtual void nl(WBW ioEx) {
	}
	
	protected internal virtual void nz(WBW ioEx) {
	}
}
//END CLASS DEF


internal class WcT : WcS {

	protected internal override void nz(WBW ioEx) {
		//OAuth
		if (!WdW.UJ(ioEx.nr("AuthMode"))) {
			ioEx.rw("authmode", ioEx.nr("AuthMode").ToUpper());
		}
		
		if (!WdW.UJ(ioEx.nr("CallbackURL"))) {
			ioEx.rw("redirect_uri", ioEx.nr("CallbackURL"));
		}
		
		if (!WdW.UJ(ioEx.nr("ApprovalPrompt"))) {
			ioEx.rw("approval_prompt", ioEx.nr("ApprovalPrompt").ToUpper());
		}
		
		if (!WdW.UJ(ioEx.nr("ResponseType"))) {
			ioEx.rw("response_type", ioEx.nr("ResponseType").ToUpper());
		}
		
		if (!WdW.UJ(ioEx.nr("AccessType"))) {
			ioEx.rw("access_type", ioEx.nr("AccessType").ToUpper());
		}
		
		// This step follows the AccessType step, so a match against "APP" overrides any AccessType
		// value with OFFLINE.
		if (!WdW.UJ(ioEx.nr("authmode"))) {
			string srcAuthMode = ioEx.nr("authmode");
			if (WvA.m(srcAuthMode, "APP")) {
				ioEx.rw("access_type", "OFFLINE");
			}
		}
		
		if (!WdW.UJ(ioEx.nr("OAuthRefreshToken"))) {
			ioEx.rw("refreshToken", ioEx.nr("OAuthRefreshToken"));
		}
	}
	
	protected internal override void nl(WBW ioEx) {
			
		if (!WdW.UJ(ioEx.nr("authtoken"))) {
			// Only xeroGetUserAuthorizationURL copies authtoken to AuthToken, but
			// nn("xero:authtoken") runs for every operation.
			if (WvA.m(this.P, "xeroGetUserAuthorizationURL")) {
					ioEx.rw("AuthToken", ioEx.nr("authtoken"));
			}
			ioEx.nn("xero:authtoken");
		}
		
		if (!WdW.UJ(ioEx.nr("authkey"))) {
			ioEx.rw("AuthKey", ioEx.nr("authkey"));
			ioEx.nn("xero:authkey");
		}
		
		//OAuth
		if (!WdW.UJ(ioEx.nr("refresh_token"))) {
			ioEx.rw("OAuthRefreshToken", ioEx.nr("refresh_token"));
			ioEx.nn("xero:refresh_token");
		}
		
		if (!WdW.UJ(ioEx.nr("expires_in"))) {
			ioEx.rw("ExpiresIn", ioEx.nr("expires_in"));
			ioEx.nn("xero:expires_in");
		}
		
		if (!WdW.UJ(ioEx.nr("url"))) {
			ioEx.rw("URL", ioEx.nr("url"));
			ioEx.nn("xero:url");
		}
	}
}
}
