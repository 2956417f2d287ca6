/*
 * Wraps a dkZ client configured from the props map (host, remotepath, port, remotefile, secure)
 * and from item attributes (credentials, timeout, firewall, client certificate, SSL mode). The
 * nested Py receives every dkZ callback and forwards it to the listener set through G(dBZ),
 * skipping the call when none is set. For the certificate callback, Py first asks dj.o for a
 * decision using the stored sslServerCert and logFile, then lets the listener see the result, and
 * finally records the certificate details. The remaining public methods pass straight through to
 * the wrapped client.
 */
using System;
using dwo200f;
using MelmeTro;

namespace dwo200f {
	/// <summary>
	/// 用于发送和接收文件的FTP客户端类。该类支持以下功能：
	/// 获取远程文件列表;
    /// 浏览远程文件系统;
    /// 上传文件;
    /// 下载文件;
	/// </summary>
	internal class dlH {
		/// <summary>
		/// Built in the constructor with a Py instance, so every client callback is routed back to
		/// this object's listener and certificate fields.
		/// </summary>
		private dkZ client = null;

		/// <summary>
		/// FTP事件处理器
		/// </summary>
		private Py handler = null;

		/// <summary>
		/// 外部设置的FTP事件监听器
		/// </summary>
		private dBZ listener = null;

		/// <summary>
		/// 最近一次服务器认证时收到的证书数据
		/// </summary>
		private byte[] lastCertEncoded = null;

		/// <summary>
		/// 最近一次服务器认证时收到的证书主题
		/// </summary>
		private string lastCertSubject = "";

		/// <summary>
		/// 最近一次服务器认证时收到的证书指纹
		/// </summary>
		private string lastCertFingerprint = "";

		/// <summary>
		/// 我们真正使用的SSL可信证书，用于提交给应用程序的ssl证书进行比较时，防止全信任时会将
		/// 应用程序提供的证书替换。
		/// </summary>
		private string sslServerCert = null;

		/// <summary>
		/// 日志文件的路径名
		/// </summary>
		private string logFile = null;

		/// <summary>
		/// FTP协议客户端构造方法。
		/// </summary>
		/// <param name="item">连接参数</param>
		/// <param name="props">数据库连接创建时传入的属性</param>
		public dlH(RSBItem item, qpy<string, string> props) {
			// The callback handler has to exist before the client, because it is passed to the dkZ
			// constructor.
			handler = new Py(this);
			client = new dkZ(handler);

			// host, remotepath and port are read unconditionally, while remotefile is applied only
			// when the key is present.
			client.s(props.D("host"));

			client.uP(props.D("remotepath"));

			client.x(Hv.xV(props.D("port")));

			if (props.ContainsKey("remotefile")) {
				client.ut(props.D("remotefile"));
			}

			client.z(2);
			// The secure branch runs only when the property is exactly "true", because the
			// comparison is case-sensitive.
			if (props.D("secure").Equals("true")) {
				client.f(0);
			}

			client.oE(item.GetAttr("user"));
			client.L(item.GetAttr("password"));

			// sslservercert takes precedence, with sslcert used as a fallback. The chosen value is
			// what Py.K passes to dj.o.
			sslServerCert = item.GetAttr("sslservercert");
			if (sslServerCert == null) {
				sslServerCert = item.GetAttr("sslcert");
			}

			logFile = item.GetAttr("logfile");

			client.h(Hv.oH(item.GetAttr("timeout"), 60));

			// Firewall settings apply only when firewallserver passes the Hv.xz check negated.
			// Credentials are set only when a user is given. The type strings none, tunnel, socks4
			// and socks5 map to 0 to 3, and any other type leaves uo uncalled.
			string firewallServer = item.GetAttr("firewallserver");
			if (!Hv.xz(firewallServer)) {
				int firewallPort = Hv.oH(item.GetAttr("firewallport"), 0);
				string firewallUser = item.GetAttr("firewalluser");
				string firewallPassword = item.GetAttr("firewallpassword");
				string firewallType = Hv.om(item.GetAttr("firewalltype"),"");
				client.Fj();
				client.uj(firewallServer);
				client.un(firewallPort);
				if (!Hv.xz(firewallUser)) {
					client.uX(firewallUser);
					client.uy(firewallPassword);
				}

				if (qyo.U(firewallType, "none")) {
					client.uo(0);
				} else if (qyo.U(firewallType, "tunnel")) {
					client.uo(1);
				} else if (qyo.U(firewallType, "socks4")) {
					client.uo(2);
				} else if (qyo.U(firewallType, "socks5")) {
					client.uo(3);
				}
			}

			// A client certificate is configured only when SSLClientCert is set. Password and
			// subject fall back to "" and "*", and a certificate type that Hv.ab maps to -1
			// throws.
			if (!Hv.xz(item.GetAttr("SSLClientCert"))) {
				int certType = Hv.ab(item.GetAttr("SSLClientCertType"));
				string cert = item.GetAttr("SSLClientCert");
				string certPassword = Hv.xz(item.GetAttr("SSLClientCertPassword")) ? "" : item.GetAttr("SSLClientCertPassword");
				string certSubject = Hv.xz(item.GetAttr("SSLClientCertSubject")) ? "*" : item.GetAttr("SSLClientCertSubject");

				if (certType == -1) {
					throw new RSBException("", "The OAuthJWTCertType value '" + item.GetAttr("SSLClientCertType") + "' is invalid.");
				}

				client.au(certType, cert, certPassword, certSubject);
			}

			// secure mode
			string sslMode = item.GetAttr("SSLMode");
            if (!Hv.xz(sslMode))
            {
                // Because this runs last, an IMPLICIT mode overrides the port taken from props
                // with 990 before the mode itself is applied.
                if (Hv.of(sslMode, "IMPLICIT"))
                {
                    client.x(990);
                }
                client.A(sslMode);
            }
        }

        /// <summary>
        /// Each forwarding method checks the listener on every call, so a listener set or replaced
        /// later through G takes effect at once.
        /// </summary>
        internal sealed class Py : dBZ {
			private dlH owner;
			public Py(dlH owner) {
				this.owner = owner;
			}

			public void e(string text, int code, string description) {
				if (owner.listener != null) {
					owner.listener.e(text, code, description);
				}
			}

			public void R(string name, string info, bool isDir, long size, string time) {
				if (owner.listener != null) {
					owner.listener.R(name, info, isDir, size, time);
				}
			}

			public void u(int value) {
				if (owner.listener != null) {
					owner.listener.u(value);
				}
			}

			public void P(int code, string text) {
				if (owner.listener != null) {
					owner.listener.P(code, text);
				}
			}

			public void XK(int code, string text) {
				if (owner.listener != null) {
					owner.listener.XK(code, text);
				}
			}

			/// <summary>
			/// dj.o decides accept[0] from the stored certificate setting, the log path, the
			/// received bytes and the current value. If it throws, the exception is swallowed and
			/// accept[0] keeps its incoming value. The listener runs afterwards and can still
			/// change the decision.
			/// </summary>
			public void K(byte[] certEncoded, string certFingerprint, string certSubject, string certIssuer, bool[] accept) {
				try
				{
					accept[0] = dj.o(owner.sslServerCert, owner.logFile, certEncoded, accept[0]);
				}
				catch (Exception) { }

				if (owner.listener != null) {
					owner.listener.K(certEncoded, certFingerprint, certSubject, certIssuer, accept);
				}

				// The certificate details are recorded whatever the decision was, and whether or
				// not a listener is set.
				owner.lastCertEncoded = certEncoded;
				owner.lastCertSubject = certSubject;
				owner.lastCertFingerprint = certFingerprint;
			}

			public void F(string text) {
				if (owner.listener != null) {
					owner.listener.F(text);
				}
			}

			public void I(int value)
			{
				if (owner.listener != null)
				{
					owner.listener.I(value);
				}
			}

			public void K(int direction, long bytesTransferred, int percentDone, byte[] data) {
				if (owner.listener != null) {
					owner.listener.K(direction, bytesTransferred, percentDone, data);
				}
			}
		}

		/// <summary>
		/// 关闭FTP客户端
		/// </summary>
		public void G() {
			client.Dispose();
		}

		/// <summary>
		/// 判断是否是安全连接
		/// </summary>
		/// <returns>是否是安全连接，false 总是返回false，即设置是安全连接的方法是空方法，
		/// 安全连接是通过封装在SSLSocket来实现的。</returns>
		public bool s() {
			// Always false, whatever the SSL or secure settings are.
			bool secure = false;
			return secure;
		}

        /// <summary>
        /// 设置远程目录
        /// </summary>
        /// <param name="remoteDir">远程目录</param>
        public void s(string remoteDir) {
			client.uP(remoteDir);
		}

		/// <summary>
		/// 删除FTP服务器的当前目录指定的文件。
		/// </summary>
		public void q() {
			client.m();
		}

        /// <summary>
        /// 列出当前目录中的文件。
        /// </summary>
        public void k() {
			client.D();
		}

        /// <summary>
        /// 以字节为单位返回指定的远程文件的大小。
        /// </summary>
        /// <returns>指定的远程文件的大小，单位是字节</returns>
        public long L() {
            long size = client.Fo();
            return size;
        }

        /// <summary>
        /// 设置文件传输类型。
        /// </summary>
        /// <param name="type">类型</param>
        public bool D(int type) {
            bool result = client.uQ(type);
            return result;
        }

		/// <summary>
		/// 返回类型对应的字符串
		/// </summary>
		/// <param name="type">类型</param>
		/// <returns>返回类型对应的字符串</returns>
        public string U(int type) {
            string name = client.ua(type);
            return name;
        }

        public void A(int timeout) {
            client.h(timeout);
        }

        /// <summary>
        /// 返回代表FTP服务器返回的首行消息。
        /// </summary>
        /// <returns>返回代表FTP服务器返回的首行消息</returns>
        public string h() {
            string message = client.O();
            return message;
        }

        /// <summary>
        /// 返回FTP服务器上的当前目录。
        /// </summary>
        /// <returns>FTP服务器上的当前目录</returns>
        public string W() {
            string dir = client.c();
            return dir;
        }

		/// <summary>
		/// 设置FTP服务器上的远程文件名
		/// </summary>
		/// <param name="fileName">FTP服务器上的指定文件</param>
		public void N(string fileName) {
			client.ut(fileName);
		}

		/// <summary>
		/// 结束当前FTP会话。
		/// </summary>
		public void D() {
			client.Fy();
		}

		/// <summary>
		/// 退出FTP会话。
		/// </summary>
		public void O() {
			client.Fd();
		}

		/// <summary>
		/// 设置FTP事件监听器
		/// </summary>
		/// <param name="eventListener">FTP事件监听器</param>
		public void G(dBZ eventListener) {
			// Replacing or clearing the listener affects only callbacks that arrive after this
			// call.
			listener = eventListener;
		}

		/// <summary>
		/// 连接FTP服务器。
		/// </summary>
		public void T() {
			client.Fn();
		}

		/// <summary>
		/// 使用指定的流，将客户端文件传输到FTP服务器上。
		/// </summary>
		/// <param name="stream">用于上传文件的流</param>
		public void k(qrH stream) {
			// A null stream is ignored silently, and no transfer is started.
			if (stream != null) {
				client.ox(stream);
			}
		}

		/// <summary>
		/// 使用指定的流，将FTP服务器指定文件传输到客户端。
		/// </summary>
		/// <param name="stream">用于下载文件的流</param>
		public void v(qrH stream) {
			// As with upload, a null stream skips the call without an error.
			if (stream != null) {
				client.os(stream);
			}
		}

		/// <summary>
		/// 设置FTP客户端与服务器通讯ASCII [NETASCII]字符集名称
		/// </summary>
		/// <param name="name">ASCII [NETASCII]字符集名称</param>
		public void q(string name) {
			client.oL(name);
		}

		/// <summary>
		/// 设置FTP客户端与服务器通讯BINARY [TransferType.IMAGE]字符集名称
		/// </summary>
		/// <param name="name">BINARY [TransferType.IMAGE]字符集名称</param>
		public void p(string name) {
			client.oW(name);
		}

	}
}
