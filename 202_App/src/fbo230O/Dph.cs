/*
 * Sends DNS queries over the HTTP base class, with config.s() choosing how the request is built.
 * Mode 0 sends the query bytes as an application/dns-message body. Mode 1 puts the query, encoded
 * by wSC.n, in the dns URL parameter. Mode 2 builds the URL from the configured name and type, so
 * the query bytes only gate the request. The reply is passed to config.aS, and error, log and
 * certificate callbacks are forwarded to the owner when it is a DZv.
 */
namespace fbo230O {
internal sealed class Dph:SKb,DpJ {
	private DpS config=null;

	private DZv listener;
	private System.Collections.Hashtable buffers=new System.Collections.Hashtable();

	private bool active=false;

	public Dph(object owner,object context,DpS settings):base(null,context) {
		qS(true);
		config=settings;
		if(!(owner is DZv)) {
		} else {
			listener=(DZv)owner;
		}
	}
	public bool ZB() {
		bool result=active;
		return result;
	}

	/// <summary>
	/// Throws JSb 104 only when activating an already active instance. Every call also applies
	/// config.SY() and starts a fresh buffer table.
	/// </summary>
	public void tv(bool value) {
		if(!ZB() || !value) {
		} else {
			throw new JSb(104,"Control is already Active.");
		}
		IX(config.SY());
		active=value;
		buffers=new System.Collections.Hashtable();
	}

	public void tu(byte[] query) {
		if(!(query==null || query.Length==0)) {
			int length=query.Length;
			if(!(config.s()==0)) {
				if(!(config.s()==1)) {
					if(!(config.s()==2)) {
					} else {
						string url=(config.P() + "?name=") + config.E() + "&ct=application/dns-json&do=false&cd=1&type=" + config.U();
						cj(url);
						cE(1);
					}
				} else {
					cj(wSC.ur(((config.P() + "?dns=") + wSC.n(query)),new char[]{'='}));
					Rj("application/dns-message");
					cE(1);
				}
			} else {
				cj(config.P());
				T(query,0,length);
				Su("application/dns-message");
				Rj("application/dns-message");
				cE(2);
			}
			ProcessResponse(qm(),SX(),Nz());
		}
	}


	/// <summary>
	/// The per host:port buffer receives the whole reply, is delivered, and is then reset for the
	/// next reply. A JSb thrown by n is swallowed.
	/// </summary>
	private void ProcessResponse(byte[] data,string host,int port) {
		string key=((host + ":") + port);
		wSg response=null;
		if(!((buffers).ContainsKey(key))) {
			response=new wSg();
			wSM.y(buffers,key,response);
		} else {
			response=(wSg)wSM.L(buffers,key);
		}
		response.i(data);
		config.aS(response.L(),host,port);
		try {
			n(false,false);
		} catch(JSb  ) {
		}
		response.T();
	}
	public override void e(int code,string message) {
		if(!(listener!=null)) {
		} else {
			listener.wO(code,message);
		}
	}
	public override void c(string message) {
		if(!(listener!=null)) {
		} else {
			listener.pJ(SX(),Nz(),message);
		}
	}
	public override void Y(byte[] certificate,string subject,string issuer,string status,bool [] accept) {
		if(!(listener!=null)) {
		} else {
			listener.R(SX(),Nz(),certificate,subject,issuer,status,accept);
		}
	}
	public void ZR() {
		base.C();
	}
	public void ZQ() {
		base.SM();
	}
	public void Zg() {
		base.Sa();
	}
}}
