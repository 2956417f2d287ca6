/*
 * Builds an SFTP client object from a connection item's attributes and a property map, then
 * exposes thin wrappers that hand each call straight to that client. The constructor sets the
 * host, optional port, remote path and file, user, one of three authentication modes, the firewall
 * and the timeout. The nested Pn class receives the client's callbacks and forwards some of them
 * to a listener that W can set at any time. Pn reads the owner's listener and connecting fields on
 * every event, so changes made after construction take effect at once. After r has been called, oa
 * events stop reaching the listener.
 */
using MelmeTro;

namespace dwo200f {
	/// <summary>
	/// 用于支持简单的SFTP传输文件等功能的类。
	/// </summary>
	internal class dlU {
		/// <summary>
		/// Created in the constructor with a Pn handler; every public method below delegates to it.
		/// </summary>
		private dBG client;
		/// <summary>
		/// Stays null until W is called; each forwarding Pn callback checks it, so events raised
		/// before then are dropped.
		/// </summary>
		private dBi listener = null;
		/// <summary>
		/// Set only by r and read only by Pn.oa.
		/// </summary>
		private bool connecting = false;

		/// <summary>
		/// SFTP构造方法
		/// </summary>
		/// <param name="item">连接参数</param>
		/// <param name="props">数据库连接创建时传入的属性</param>
		public dlU(RSBItem item, qpy<string, string> props) {
            // The handler must exist before the client because the client's constructor takes it;
            // it keeps a reference to this object rather than to the current listener.
            Pn handler = new Pn(this);
            client = new dBG(handler);
			client.L(props.D("host"));
			
			// The port is passed only when Hv.xz returns false for the "port" value; otherwise the
			// client keeps its own setting.
			if(!Hv.xz(props.D("port"))) {
				client.N(Hv.xV(props.D("port")));
			}
			client.uP(props.D("remotepath"));
			// The remote file name is optional and is set only when the key is present.
			if (props.ContainsKey("remotefile")) {
				client.ut(props.D("remotefile"));
			}

			client.G(Hv.om(item.GetAttr("User"),"anonymous"));

			// Maps the attribute to a mode number, for example "None" gives 0 and "Public_Key"
			// gives 3; any other value, including a missing one, gives 2 (password).
			int authMode;
			string authModeName = item.GetAttr("SSHAuthMode");
			if (Hv.of(authModeName, "None")) {
				authMode = 0;
			} else if (Hv.of(authModeName, "Public_Key")) {
				authMode = 3;
			} else {
				authMode = 2;	// 默认就是使用密码
			}
				
			// Only modes 3 and 2 configure credentials; mode 0 sets neither a certificate nor a
			// password.
			if (authMode == 3) {
				//证书
				if (!Hv.xz(item.GetAttr("SSHClientCert"))) {
					// A certificate type of -1 aborts construction with error "500" quoting the
					// raw attribute, before anything is passed to client.x.
					int certType = Hv.ab(item.GetAttr("SSHClientCertType"));
					string cert = item.GetAttr("SSHClientCert");
					string certPassword = Hv.om(item.GetAttr("SSHClientCertPassword"), "");

					if (certType == -1) {
						throw new RSBException("500", "The SSHClientCertType value '" + item.GetAttr("SSHClientCertType") + "' is invalid.");
					}

					client.x(certType, cert, certPassword, "*");
				}
			} else if (authMode == 2) {
				client.i(Hv.om(item.GetAttr("Password"), "anonymous"));
			}
			
			// Firewall settings come from their own attributes; see ConfigureFirewall.
			ConfigureFirewall(item);
			client.v(Hv.oH(item.GetAttr("timeout"), 60));
		}

		/// <summary>
		/// Callback sink for the client. C, t, aw, Fa and w have empty bodies, so those events
		/// never reach the listener.
		/// </summary>
		internal sealed class Pn : dBi {
			private dlU owner;
			public Pn(dlU owner) {
			    this.owner = owner;
			}

			public void C(int code, string text) { }

			public void e(string text, int code, string description) {
				if (owner.listener != null) {
					owner.listener.e(text, code, description);
				}
			}

			public void P(string name, string info, bool isDir, long size, string time, bool isSymlink) {
				if (owner.listener != null) {
					owner.listener.P(name, info, isDir, size, time, isSymlink);
				}
			}
			public void t(int code, string text) { }

			/// <summary>
			/// Forwarded only while connecting is false, which means before r has run.
			/// </summary>
			public void oa(int code, string text, string detail) {
				if (owner.listener != null && !owner.connecting) {
					owner.listener.oa(code, text, detail);
				}
			}
			
			public void aw(int code, string text, string detail, string extra) { }

			public void M(int code, string text, string detail) {
				if (owner.listener != null) {
					owner.listener.M(code, text, detail);
				}
			}

			public void oK(int code, string text, string detail) {
				if (owner.listener != null) {
					owner.listener.oK(code, text, detail);
				}
			}
			/// <summary>
			/// The cancel array is passed as the same reference, so a listener that writes to it
			/// changes the array the client handed in.
			/// </summary>
			public void X(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
				if (owner.listener != null) {
					owner.listener.X(direction, localFile, remoteFile, bytesTransferred, percentDone, data, cancel);
				}
			}
			public void Fa(string[] values) { }
			public void w(string text, string name, string prompt, string[] response, bool echo) { }
			public void n(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
				accept[0] = true;
			}

			public void FK(string text) {
				if (owner.listener != null) {
					owner.listener.FK(text);
				}
			}
		}
		
		/// <summary>
		/// 关闭SFTP客户端
		/// </summary>
		public void O() {
			client.Dispose();
		}

		/// <summary>
		/// 当前是否为安全连接
		/// </summary>
		/// <returns>当前是否为安全连接</returns>
		public bool E() {
			bool secure = false;
			return secure;
		}

        /// <summary>
        /// 删除指定文件
        /// </summary>
        public void p() {
			client.FX();
		}

        /// <summary>
        /// 以字节为单位返回指定的远程文件的大小。
        /// </summary>
        /// <returns>指定的远程文件的大小，单位是字节</returns>
        public long i() {
			long size = client.Fo();
			return size;
		}

        /// <summary>
        /// 设置文件传输类型。
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>成功返回true, 否则返回false。</returns>
        public bool Y(int type) {
			bool result = client.uQ(type);
			return result;
		}

		/// <summary>
		/// 返回类型对应的字符串
		/// </summary>
		/// <param name="type">类型</param>
		/// <returns>返回类型对应的字符串</returns>
        public string E(int type) {
			string name = client.ua(type);
			return name;
		}

		/// <summary>
		/// 设置登录超时时间
		/// </summary>
		/// <param name="seconds">登录超时时间</param>
		public void k(int seconds) {
			client.v(seconds);
		}

		/// <summary>
		/// 返回当前目录。
		/// </summary>
		/// <returns>当前目录</returns>
		public string D() {
			string dir = client.A();
			return dir;
		}

		/// <summary>
		/// 设置远程目录
		/// </summary>
		/// <param name="remoteDir">远程目录</param>
		public void f(string remoteDir) {
			client.uP(remoteDir);
		}

		/// <summary>
		/// 返回当前目录中的文件列表。
		/// </summary>
		/// <returns>当前目录中的文件列表</returns>
		public string T() {
			string list = client.J();
			return list;
		}

        /// <summary>
        /// 指定远程文件名
        /// </summary>
        /// <param name="targetFile">指定远程文件名</param>
        public void x(string targetFile) {
			client.ut(targetFile);
		}

		/// <summary>
		/// 结束当前SFTP会话。
		/// </summary>
		public void J() {
			client.Fy();
		}

		/// <summary>
		/// 退出SFTP会话。
		/// </summary>
		public void Y() {
			client.Fd();
		}

		/// <summary>
		/// 设置SFTP事件监听器
		/// </summary>
		/// <param name="eventListener">SFTP事件监听器</param>
		public void W(dBi eventListener) {
			listener = eventListener;
		}

		/// <summary>
		/// 连接SFTP服务器。
		/// </summary>
		public void r() {
			// The flag is set before client.Fn, so oa events raised during the connect call itself
			// are already held back.
			connecting = true;
			client.Fn();
		}

		/// <summary>
		/// 使用指定的流，将客户端文件传输到SFTP服务器上。
		/// </summary>
		/// <param name="stream">用于上传文件的流</param>
		public void q(qrH stream) {
			// A null stream is ignored without an error, and no transfer starts.
			if (stream != null) {
				client.p(stream);
			}
		}

		/// <summary>
		/// 使用指定的流，将SFTP服务器指定文件传输到客户端。
		/// </summary>
		/// <param name="stream">用于下载文件的流</param>
		public void O(qrH stream) {
			if (stream != null) {
				client.E(stream);
			}
		}

		/// <summary>
		/// 设置SFTP客户端与服务器通讯ASCII [NETASCII]字符集名称
		/// </summary>
		/// <param name="name">ASCII [NETASCII]字符集名称</param>
		public void J(string name) {
			client.r(name);
		}

		/// <summary>
		/// 设置SFTP客户端与服务器通讯BINARY [TransferType.IMAGE]字符集名称
		/// </summary>
		/// <param name="name">BINARY [TransferType.IMAGE]字符集名称</param>
		public void z(string name) {
			client.q(name);
		}

		/// <summary>
		/// 代理认证配置
		/// </summary>
		private void ConfigureFirewall(RSBItem item) {
			// Proxy settings apply only when Hv.xz returns false for firewall_server; otherwise
			// the client is left untouched.
			string firewallServer = item.GetAttr("firewall_server");
			if (!Hv.xz(firewallServer)) {
				int firewallPort = Hv.oH(item.GetAttr("firewall_port"), 0);
				string firewallUser = item.GetAttr("firewall_user");
				string firewallPassword = item.GetAttr("firewall_password");
				string firewallType = Hv.om(item.GetAttr("firewall_type"), "");
				
				// client.Fj runs before the server and port are set.
				client.Fj();
				client.uj(firewallServer);
				client.un(firewallPort);
				// The password is passed only together with a user, so a password given without a
				// user is ignored.
				if (!Hv.xz(firewallUser)) {
					client.uX(firewallUser);
					client.uy(firewallPassword);
				}

				// Matched with qyo.U: "none" gives 0, "tunnel" 1, "socks4" 2 and "socks5" 3. Any
				// other value, including the empty fallback, skips uo entirely.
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
		}
	}
}
