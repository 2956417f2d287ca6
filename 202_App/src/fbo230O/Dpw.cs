/*
 * Sends DNS queries over a stream connection. Each query gets a 2-byte length prefix. The
 * connection is opened on first use and reopened when the configured host or port differs from the
 * current one. Incoming data collects in a buffer per host:port until the prefixed length is
 * available. That message, without its prefix, then goes to config.aS. Callbacks are forwarded to
 * the owner when it is a DZv.
 */
namespace fbo230O {
internal sealed class Dpw:SKo,DpJ {
	private DpS config=null;

	private DZv listener;
	private System.Collections.Hashtable buffers=new System.Collections.Hashtable();

	private bool active=false;

	public Dpw(object owner,object context,DpS settings):base(null,context) {
		config=settings;
		if(!(owner is DZv)) {
		} else {
			listener=(DZv)owner;
		}
		// qS(true) is applied only when config.h() is 2.
		if(!(config.h()==2)) {
		} else {
			qS(true);
		}
	}
	public bool ZB() {
		bool result=active;
		return result;
	}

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
			string host=config.WQ();
			int port=config.Wa();
			byte[] prefix=wSC.VQ(length,2);
			query=wSC.VM(prefix,query);
			length=length + 2;
			IO(0);
			if(!SS()) {
				Xd(config.WX());
				Xa(config.WI());
				Xp(host);
				BG(port);
				SetConnected(true);
			} else {
				if(!(((SX()).Equals(host))) || !(Nz()==port)) {
					SetConnected(false);
					Xp(host);
					BG(port);
					SetConnected(true);
				}
			}
			aa(query,0,length);
		}
	}


	/// <summary>
	/// Applies IX(60) while Xc runs, then restores the configured config.SY() value.
	/// </summary>
	private void SetConnected(bool connected) {
		IX(60);
		Xc(connected);
		IX(config.SY());
	}


	/// <summary>
	/// Waits while the buffered byte count is below the prefixed length; for a prefix of 30, a
	/// buffer of 20 bytes leaves nothing delivered. Once enough bytes are present, one message is
	/// delivered per call and response.i(0, length + 2) is applied over the consumed prefix and
	/// message.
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
		int length=wSC.V(response.L(),0,2);
		if(!(response.W()>=length)) {
		} else {
			config.aS(response.xT(2),host,port);
			response.i(0,length + 2);
			try {
				n(false,false);
			} catch(JSb  ) {
			}
		}
	}
	public override void lp(byte[] data,bool complete) {
		ProcessResponse(data,SX(),Nz());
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
			listener.pJ(NU(),Nz(),message);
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
