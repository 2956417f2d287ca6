using cjo240E.iq34771959e76813;

namespace cjo240E {
	/// <summary>
	/// This class is used to download binary data from the server via the streaming
	/// method.
	/// </summary>
	internal class UJG : wE {
		protected internal static string p = "url";

		protected internal JY dwu;
		protected internal Utb dwy;
		private UlE requestProperties;
		private string mediaUrl;
		//Process the command that is in the specified UAT.
		public void JE(Utb command) {
			dwu = (JY) command.nF("connection");
			dwy = command;
			requestProperties = dwy.cg();
			Ubk.x(dwy, requestProperties, dwu);
			Ic.ol(requestProperties, Uwv.i, Uwv.D);
			Ic.Iq(dwy.cb(), requestProperties, false);
			requestProperties = w(requestProperties);
			ResolveMediaReadLink();
			UZ request = new UZ(requestProperties, dwu.vK());
			request.Hv(mediaUrl);
			if (!Ic.RX(requestProperties.ng("token")) || !Ic.RX(requestProperties.ng("oauthaccesstoken"))) {
				UpF.r(requestProperties);
				Upx credentials = Upx.kf(requestProperties);
				request.vF(UpF.x(credentials, "GET", mediaUrl));
			}
			tk sender = new tk(dwy, request, "RequestRawValue");
			try {
				sender.f();
			} finally {
				sender.M();
			}
		}
		public virtual UlE w(UlE properties) {
			UlE result = properties;
			return result;
		}
		//Find the right media read link.
		private void ResolveMediaReadLink() {
			string link = requestProperties.ng("MediaReadLink");
			if (!Ic.oo(link, "http", true)) {
				//a relative url - we need to add the base url
				string baseUrl = requestProperties.ng("baseurl");
				if (Ic.RX(baseUrl)) {
					throw new lb("", "The connection property " + p + " is required when MediaReadLink is set to a relative url!");
				}
				link = UwA.M(baseUrl, link);
			}
			mediaUrl = link;
		}
		//Return the name of the command that we are handling.
		public string gF() {
			string name = "";
			name = "RequestRawValue";
			return name;
		}
	}
}
