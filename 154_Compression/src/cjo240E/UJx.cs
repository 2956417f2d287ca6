using System;

using cjo240E.iq34771959e76813;

namespace cjo240E {
	/// <summary>
	/// Tests the connection to the OData service.
	/// </summary>
	internal class UJx : UbQ, wE, QtS {
		//Return the name of the command that we are handling.
		public string gF() {
			string name = "";
			name = "testConnection";
			return name;
		}
		//Execute the command.
		public void JE(Utb command) {
			y(command);
			f(command);
		}
		//Send the request to OData server
		public void f(Utb command) {
			drc.LZ("addHeadersToOutput", "true");
			if (!Ic.RX(drh.vb("Url")) && drh.vb("Url").ToLower().EndsWith("$metadata")) {
				Uwk response = UbQ.rM(command, drc);
				if (response != null && response.j.j() > 0) {
					for (int index = 0; index < response.j.j(); index++) {
						if (response.j.G(index).A.j() > 0) {
							g = true;
						}
					}
				}
				if (Ic.RX(drh.vb("_DetectedODataVersion"))) {
					drh.KF("_DetectedODataVersion", "" + response.dyb);
				}
			} else {
				if (Q && Ic.RX(drh.vb(""))) {
					drc.OF("header:name", "X-CSRF-Token");
					drc.OF("header:value", "Fetch");
				}
				command.bZ((wE) new UAQ(), drc, this);
			}
			if (!g) {
				throw UwI.U("Test Connection", "Unrecognized response from the server.");
			}
		}
		//Process the response returned by the server.
		public virtual void LJ(UlE response) {
			if (response.np("href") == 0 && !g) {
				throw UwI.U("Test Connection", "The server did not return any tables.");
			}
			g = true; //ok, it was reachable, and we got data from it.
			UbQ.w(Q, drh, response);
		}
		protected internal bool g = false;
	}
}
