namespace ixberia {
	/// <summary>
	///  This class is a base class that implements a REST Handler request function.
	/// </summary>
	internal class IHA : IKK {
		/// <summary>
		/// Performs a GET REST HTTP call to /json.
		/// </summary>
		public void wC(jU request, GZU command, IKF context) {
			// The request goes to the default path with no extra URL part.
			IF httpRequest = IHN.j(request, "", true);
			Rc handler = new Rc(context.G());
			handler.L("/json");
			IKM client = new IKM(httpRequest, (Rd)handler);
			client.c(new IHO());
			// Unlike the upload in IHB, this sends a GET with no body.
			client.G("GET");
		}
	}
}
