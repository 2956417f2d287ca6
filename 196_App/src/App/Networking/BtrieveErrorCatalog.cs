/*
 * Holds the adapter's error texts in a map keyed by the cause strings that throw sites pass to
 * CreateException, and turns a context and cause into either a message or an exception. Localize
 * looks a cause up only for one context and otherwise hands back the cause unchanged, so an
 * unmapped cause still yields readable text. CreateException passes the shared Instance to
 * ErrorFactory.w together with the context, the cause and the format arguments.
 */
namespace App.Networking
{
	using System;

	/// <summary>
	/// Error messages of the Btrieve adapter.
	/// </summary>
	internal class BtrieveErrorCatalog : BtrieveErrorBase
	{
		/// <summary>
		/// Maps each cause text to its message template. The constructor fills it once and Localize
		/// only reads it afterwards.
		/// </summary>
		private MessageMap<string, string> m_mapMessages = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal BtrieveErrorCatalog() : base()
		{
			// Each key is the exact cause string used at a throw site. Changing a key here without
			// changing its callers makes Localize miss it and return the raw cause. Values may
			// carry {0}, {1} and {2} placeholders; for example, the open-file cause maps to a
			// template without quotes around the file name.
			m_mapMessages = new MessageMap<string, string>();
			m_mapMessages.v("Cannot found the SDK lib.", "Cannot found the SDK lib.");
			m_mapMessages.v("The JNI API calls fail.", "Unable to initialize the SDK lib. Error Code: {0} Message: {1}");
			m_mapMessages.v("Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'", "Failure to execute the 'BTRCALL' API. Error Code: {0} Message: {1}");
			m_mapMessages.v("Unable to initialize the SDK lib. Error Code: '{0}' Detail: '{1}'", "The JNI API calls fail.");
			m_mapMessages.v("The parameter '{0}' can't be null.", "The parameter '{0}' can't be null.");
			m_mapMessages.v("The database '{0}' doesn't exist.", "The database directory '{0}' doesn't exist.");
			m_mapMessages.v("There's no permission to read from the directory '{0}'.", "There's no permission to read from the directory '{0}'.");
			m_mapMessages.v("Unable to find the database under the directory '{0}'.", "Unable to find the database under the directory '{0}'.");
			m_mapMessages.v("The connection fails.", "The connection fails.");
			m_mapMessages.v("Couldn't open the file. File='{0}', Status={1}.", "Couldn't open the file. File={0}, Status={1}.");
			m_mapMessages.v("Couldn't close the file. File='{0}', Status={1}.", "Couldn't close the file. File={0}, Status={1}.");
			m_mapMessages.v("Failed to execute operation. Operation='{0}', Status={1}.", "Failed to execute operation. Operation='{0}', Status={1}.");
			m_mapMessages.v("Failed to insert record to file. File='{0}', Status={1}.", "Failed to insert record to file. File={0}, Status={1}.");
			m_mapMessages.v("Failed to update record to file. File='{0}', Status={1}.", "Failed to update record to file. File={0}, Status={1}.");
			m_mapMessages.v("Failed to delete record to file. File='{0}', Status={1}.", "Failed to delete record to file. File={0}, Status={1}.");
			m_mapMessages.v("Couldn't read bytes from the stream.", "Couldn't read bytes from the stream.");
			m_mapMessages.v("It doesn't support to execute the procedure yet.", "It doesn't support to execute the procedure yet.");
			m_mapMessages.v("It doesn't support to statement type '{0}' yet.", "Unable to execute the statement '{0}'.");
			m_mapMessages.v("It doesn't support type '{0}' size '{1}'.", "It doesn't support type '{0}' with size '{1}'.");
			m_mapMessages.v("There's no KeyNumber in the table '{0}'.", "There's no KeyNumber in the table '{0}'.");
			m_mapMessages.v("Can't write bytes to the stream.", "Can't write bytes to the stream.");
			m_mapMessages.v("Can't convert value '{0}' to '{1}'.", "Can't convert value '{0}' to '{1}'.");
			m_mapMessages.v("This condition doesn't support yet.", "This condition doesn't support yet.");
			m_mapMessages.v("The statement doesn't support without condition yet.", "The statement '{0}' doesn't support without condition yet.");
			m_mapMessages.v("The object '{0}' doesn't exist.", "The object '{0}' doesn't exist in table '{1}'.");
			m_mapMessages.v("The column '{0}' doesn't exist in the table '{1}'.", "The column '{0}' doesn't exist in the table '{1}'.");
			m_mapMessages.v("Unknown file type '{0}' for MetaData version '{1}'.", "Unknown file type '{0}' for MetaData version '{1}'.");
			m_mapMessages.v("The column '{0}' isn't the primary key in table '{1}'.", "The column '{0}' isn't the primary key in table '{1}'.");
			m_mapMessages.v("Login failed. Server: '{0}'. User: '{1}'. ErrorCode: '{2}'.", "Login failed. Server: '{0}'. User: '{1}'. ErrorCode: '{2}'.");
			m_mapMessages.v("The column '{0}' isn't the index in table '{1}'.", "The column '{0}' isn't the index in table '{1}'.");
		}

		/// <summary>
		/// Returns a localised error message.
		/// </summary>
		/// <param name="a_sInter"> the message context. </param>
		/// <param name="a_tkParams"> the error code. </param>
		/// <returns> the localised error message according to the underlying culture. </returns>
		public string Localize(string a_sInter, string a_tkParams)
		{
			// Starts from the cause itself, so any miss returns the cause unchanged. A miss is
			// either a different context or a key that is not mapped. With any context other than
			// ErrorFactory.I, the map is never touched.
			string sResult = a_tkParams;
			if (a_sInter.Equals(ErrorFactory.I))
			{
				string sMessage = m_mapMessages.v(a_tkParams);
				// The looked-up template replaces the fallback only when ConnectionKeys.SJ rejects
				// it; otherwise the cause string is kept.
				if (!ConnectionKeys.SJ(sMessage))
				{
					sResult = sMessage;
				}
			}

			return sResult;
		}

		/// <summary>
		/// Returns the adapter exception corresponding to the underlying cause and using the parameters supplied.
		/// </summary>
		/// <param name="a_sContext"> </param>
		/// <param name="a_sCause"> the error code. </param>
		/// <param name="a_tkParams"> the parameters composing the error message. </param>
		/// <returns> the adapter exception. </returns>
		public static BtrieveException CreateException(string a_sContext, string a_sCause, params object[] a_tkParams)
		{
			// Every exception is built against the shared Instance, so all throw sites see the
			// same message map.
			BtrieveException objSqlEx = ErrorFactory.w((BtrieveErrorBase)Instance, a_sContext, a_sCause, a_tkParams);
			return objSqlEx;
		}

		/// <summary>
		/// Created when the type is initialised and read on each CreateException call, so this
		/// single object is the map shared by the whole adapter.
		/// </summary>
		public static BtrieveErrorCatalog Instance = new BtrieveErrorCatalog();
	}
}
