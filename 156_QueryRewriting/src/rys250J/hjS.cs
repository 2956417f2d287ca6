using System.Security.Cryptography;

namespace rys250J
{
    /// <summary>
    /// A class that computes an NTLM handshake. This class doesn't depend on .NET NTLM 
    /// implementation at the time of writing because of the limitation of the HTTP-level
    /// NTLM implementaion.
    /// </summary>
    internal sealed class hjS : eBg
    {
		//core data
		private hBL ntlm;			//NTLM core

		//booleans
		private bool encodeToken;						//Encode challenge token and build response token
		private bool decodeToken;						//Decode NTLM challenge (from the server) token and build response token

		private bool usePlatformNtlm;					//Indicates whether host wants to use platform NTLM device
		private int authState;						//Indicates current authentication state. 

		//buffers
		private hXc user	= new hXc();					//Initiator's username, could be null or empty depending on scenario
		private hXc domain	= new hXc();					//Initiator's domain, could be null or empty depending on scenario
		private hXc responseToken	= new hXc();					//The buffer for response token built by this core
		private hXc challengeToken	= new hXc();					//Challenge token received by core, or saved by host.
		private hXc negotiateToken	= new hXc();					//Negotiate token sent by core, or saved by host
		private hXc encodedToken	= new hXc();					//Response token (saved or built by core) after encoding

		private hjc host;

		//constructor
		public hjS(
			object hostObject,
			object core)
			: base(core)
		{
			if (hostObject is hjc) {
				host = (hjc)hostObject;
			}

			//additional members
			ntlm = new hBL(false);     //NTLM lower level core

			ResetMembers();	//set all flags

			encodeToken = true;	//encoed token
			decodeToken = true;	//decode token
			usePlatformNtlm = false;			//not platform NTLM

			//process state
			O(usePlatformNtlm);	//set platform NTLM implementation up, since we may need to get TokenNegotiate
		}

		#region Member Functions for Outbound Authentication

		/// <summary>
		/// Set the value for authentication in outbound authentication scenario
		/// </summary>

		public void W(string value)						//the user name for outbond authetnication
		{
			user.c(value);
		}

		/// <summary>
		/// Get the value for authentication in outbound authentication scenario
		/// </summary>
		public string e()
		{
			string value;
			value = user.V();
			return value;
		}
		/// <summary>
		/// Set the value for authentication in outbound authentication scenario
		/// </summary>

		public void q(string value)							//the domain name for outbound authentication
		{
			domain.c(value);
		}

		/// <summary>
		/// Get the value for authentication in outbound authentication scenario
		/// </summary>
		public string V()
		{
			string value;
			value = domain.V();
			return value;
		}

		#endregion

		#region Member functions for common NTLM calculation...
		/// <summary>
		/// Set workstation (used when this core is used to build NegotiateToken)
		/// </summary>
		public void U(int value)
		{
			if (value == 1) {
				ntlm.X(false);
			}
			else {
				ntlm.X(true);
			}
		}

		/// <summary>
		/// Get workstation (will be sent as part of NegotiateToken)
		/// </summary>
		public int s()
		{
			int value;
			value = (ntlm.pe() ? 2 : 1);
			return value;
		}

		/// <summary>
		/// Get built token response.
		/// </summary>
		public byte[] c()
		{
			byte[] token;

			if (encodeToken) {
				encodedToken.y(XYn.G(responseToken.s(), false));
				token = encodedToken.s();
			}
			else {
				token = responseToken.s();
			}

			return token;
		}

		/// <summary>
		/// Set the challenge token (received by core, or saved by host.)
		/// </summary>
		public void r(byte[] token)
		{
			challengeToken.y(token);
			if (decodeToken) {					//decode token
				challengeToken.ee();
			}
		}

		/// <summary>
		/// Get the saved challenge token.
		/// </summary>
		public byte[] q()
		{
			byte[] token;

			if (encodeToken) {
				encodedToken.y(XYn.G(challengeToken.s(), false));
				token = encodedToken.s();
			}
			else {
				token = challengeToken.s();
			}
			return token;
		}

		/// <summary>
		///Get the negotiate token (in binary). It fails if the negotiate token is
		///not applicable (in inbound only scenario). If this is for outbound,
		///after getting the negotiate token, it is in inbount again.
		/// </summary>
		public byte[] P()
		{
			byte[] token;
			if (encodeToken) {
				encodedToken.y(XYn.G(this.negotiateToken.s(), false));
				token = encodedToken.s();
			}
			else {
				token = this.negotiateToken.s();
			}
			return token;
		}

		/// <summary>
		/// Set whether the platform NTLM implementation is used.
		/// </summary>

		public void O(bool usePlatform)
		{
			if (authState!=0 && usePlatformNtlm!=usePlatform) {
				throw new htc(101, "Component is busy.");
			}

			usePlatformNtlm = usePlatform;

			ntlm.l(usePlatformNtlm);
		}

		#endregion

		#region Member functions for NTLM out-bound...
		/// <summary>
		/// Get the authentication object used for NTLM outbound.
		/// </summary>
		public eLA k()
		{
			eLA authObject = ntlm.l();
			return authObject;
		}

		/// <summary>
		/// Set the authentication objects to be used for NTLM outbound.
		/// when setting this, this implies that authObj is available.
		/// </summary>
		public void i(
			eLA authObject)
		{
			//set auth obj
			if (authObject != null) {
				ntlm.O(authObject);
				ntlm.b(true);		//available
			}
			else {
				ntlm.b(false);
			}
		}

		#endregion

		/// <summary>
		/// Get the negotiate toke.First used when this device runs on the device
		/// that initializes the authentication. But we support build NegotiateToken
		/// on the server side to debug.
		/// </summary>
		public void W()
		{
			negotiateToken.y(
				ntlm.H("NTLM",
					user.V(),
					"",
					domain.V(),
					"",
					eBg.elh,
					null));
			authState = 1;

		}

		/// <summary>
		/// Build response token.
		/// </summary>
		public void F()
		{
			if (challengeToken.q() <= 0) {
				throw new htc(103, "ChallengeToken must be specified.");
			}

			//empty user and domain names are allowed with the platform NTLM implementation
			if (user.q() <= 0 && domain.q() <= 0 && !usePlatformNtlm) {
				throw new htc(102, "User and password must be specified.");
			}

			//build response toke
			responseToken.y(ntlm.H("NTLM",
				user.V(),
				"",
				domain.V(),
				"",
				challengeToken.s(),
				null));

			authState = 0;
		}
		/// <summary>
		/// Reset the core to default state.
		/// </summary>
		public void z()
		{
			ResetMembers();		//reset all members.
		}

		/// <summary>
		/// Return the value of a parameter. Passes the request to the proper objects.
		/// </summary>
		protected internal override string nfK(XYk parameter)
		{
			if (parameter.T("UsePlatformNTLMAPI")) {
				if (parameter.i()) {
					return usePlatformNtlm ? "True" : "False";
				}
				else {
					if (!eBg.G() && parameter.W()) {
						throw new htc(702, "UsePlatformNTLMAPI is not supported on this operating system.");
					}

					O(parameter.W());
				}
			}
			else if (parameter.T("Workstation")) {
				if (parameter.i()) {
					return ntlm.e();
				}
				else {
					ntlm.F(parameter.e());
				}
			}
			else if (parameter.T("EncodeToken")) {
				if (parameter.i()) {
					return encodeToken ? "True" : "False";
				}
				else {
					encodeToken = parameter.W();
				}
			}
			else if (parameter.T("DecodeToken")) {
				if (parameter.i()) {
					return decodeToken ? "True" : "False";
				}
				else {
					decodeToken = parameter.W();
				}
			}
			else if (parameter.T("")) {
				if (parameter.i()) {
					return ntlm.F() ? "True" : "False";
				}
				else {
					ntlm.V(parameter.W());
				}
			}
			else if (parameter.T("CurrentNTLMUser") && parameter.i()) {
				return (ntlm==null?"":ntlm.G());
			}
			else {
				return base.nfK(parameter);
			}

			return "";
		}

		private void ResetMembers()
		{
			//long names
			user.c();
			domain.c();
			negotiateToken.c();
			challengeToken.c();
			responseToken.c();
			encodedToken.c();

			authState = 0;
		}
    }
}
