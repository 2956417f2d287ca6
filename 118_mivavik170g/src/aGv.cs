/*
 * Holds the table of parser error messages, keyed by their English text, for the code that builds
 * HE errors. z returns the table's text for a message when the code equals Hu.r. The static L
 * passes the shared instance m to Hu.u to make an HE. Each entry currently maps a message to the
 * same text.
 */
using System;

namespace mivavik170g
{
    /// <summary>
    /// The class for error code
    /// </summary>
    class aGv : CD
    {
        /// <summary>
        /// Keys are the English message texts, and values are the texts z returns for them.
        /// </summary>
        private CYa<System.String, System.String> messages = null;


        protected internal aGv()
        {
            messages = new CYa<System.String, System.String>();

            //JSON
            messages.e("Invalid JSON markup." ,"Invalid JSON markup.");
            messages.e("Expects a colon.","Expects a colon.");
            messages.e("Expects a quote.","Expects a quote.");
            messages.e("The function is not defined.","The function is not defined.");

            //BSON
            messages.e("The BSON message is invalid.", "The BSON message is invalid.");
            messages.e("The element name can't be empty.","The element name can't be empty.");
            messages.e("The element is not supported.","The element is not supported.");
            messages.e("The element is Deprecated.","The element is Deprecated.");
            messages.e("'{0}' is invalid value for type '{1}'.","'{0}' is invalid value for type '{1}'.");
            messages.e("The key can't be empty.", "The key can't be empty.");
            messages.e("The type is not supported. ({0})", "The type is not supported. ({0})");
            messages.e("The types do not match. ", "The types do not match. ");
            messages.e("The element doesn't exist. ", "The element doesn't exist. ");
            messages.e("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            messages.e("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            messages.e("The index is out of range.", "The index is out of range.");
            messages.e("The object type is not supported.", "The object type is not supported.");
        }

        /// <summary>
        /// Gets the message format by the code.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The default message if not found.</param>
        /// <returns>The specific languange of message.</returns>
        public System.String z(System.String code, System.String message)
		{
			System.String r = message;
            // The table is searched only for code Hu.r. Other codes, or a null lookup result,
            // return the given message unchanged, so "Expects a colon." gives "Expects a colon."
            if (code.Equals(Hu.r))
			{
				System.String t = messages.t(message);
				if (null != t)
				{
					r = t;
				}
			}
			return r;
		}
		public static HE L(System.String code, System.String message, params Object[] szParam)
		{
			HE r = Hu.u(m, code, message, szParam);
			return r;
        }
        /// <summary>
        /// The single shared instance that L hands to Hu.u.
        /// </summary>
        public static aGv m = new aGv();
	}

}
