namespace cia160o
{
    /// <summary>
    /// This class executes a call against the Intacct API.
    /// </summary>
    internal class Fbs : Fbq, GG
    {
        /// <summary>
		///  Gets the event args as they were passed
		/// </summary>
        /// <param name="c">The arguments of the event.</param>
		public void Jy(Fce c)
        {
            // The event arguments are stored before any other step because the later calls read
            // request inputs from them.
            I = c;
            s = false; 
			k = new FiU();
			cdq = new Fbp(I);
			FhM fieldMap = new FhM();
            K();

            // The platform HTTP client is set up only when the shared check reports it is
            // available; otherwise the client keeps its default transport.
            bool notPlatformClient = !FWs.D();
			if ( !notPlatformClient )
			{
                FWs.Ax( I, null );
				k.j("UsePlatformHTTPClient=true");
			}
			// The POST body is set before the URL call because the call that takes the URL sends
			// the request.
			k.f(I.oW("data"));
			k.T(I.oW("url"));
			string response = k.T();
            // The raw response is handed to the shared response handler before any mapping.
            w(response, I);
			// The single output field is mapped to "status", so each record is pushed with that
			// one attribute.
			fieldMap.O(Fbq.cdj, "status");
			cdq.L(fieldMap, Fbq.cdi, false);			
			cdq.u();	
        }

        /// <summary>
		/// Returns the XML that describes this method.
		/// </summary>
        /// <returns>The XML that describes how to use and what to expect for this method.</returns>
        public string by()
        {
            string info = O();
            return info;
        }

        /// <summary>
        /// Describes the inputs and outputs shown to callers; changing names here does not change
        /// the inputs the handler actually reads.
        /// </summary>
        protected internal virtual string O() {
            string info = "<rsb:info desc='Performs an INSERT, UPDATE, or DELETE operation on the Intacct data.'>" + Fbq.S + 
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
                "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=URL                   desc='The URL of the Intacct server.'/>" +
				"<input name=Data                  desc='The POST data of the operation.'/>" +
                "<output name=*                    desc='Entities may be returned with many values.'/>" +
                "</rsb:info>";
            return info;
        }
    }
}
