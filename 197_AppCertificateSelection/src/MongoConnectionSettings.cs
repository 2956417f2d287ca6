/*
 * Copies the MongoDB connection properties held under the language service's '_connection' entry
 * into an operation's parameter set. Each property is copied only when MongoHelper.PX returns
 * false for it. Several mixed-case names are stored under lowercase keys, so 'SlaveOK' becomes
 * 'slaveok' and 'ReadPreference' becomes 'readpreference'. The server is the one required setting:
 * when PX flags it, an OperationException with code MongoDBError is thrown, after user and
 * password have already been copied. MongoHelper.Bq receives both sets after the main properties
 * and before Location and InternalConfig are copied.
 */
namespace App.CertificateSelection
{
	internal class MongoConnectionSettings
	{
		public static void ApplyConnectionSettings(ExecutionContext ec, OperationParams parameters)
		{
			ILanguageService languageService = (ILanguageService)ec.Ow("language.service");
			OperationParams props = languageService.OT("_connection");

			if (!MongoHelper.PX(props.gc("user")))
			{
				parameters.Nr("user", props.gc("user"));
			}
			if (!MongoHelper.PX(props.gc("password")))
			{
				parameters.Nr("password", props.gc("password"));
			}
			if (!MongoHelper.PX(props.gc("server")))
			{
				// Server is checked third, so a failure here comes after parameters have already
				// received user and password.
				parameters.Nr("server", props.gc("server"));
			}
			else
			{
				throw new OperationException("MongoDBError", "The Server must be specified.");
			}

			if (!MongoHelper.PX(props.gc("port")))
			{
				parameters.Nr("port", props.gc("port"));
			}

			if (!MongoHelper.PX(props.gc("database")))
			{
				parameters.Nr("database", props.gc("database"));
			}

			if (!MongoHelper.PX(props.gc("authdatabase")))
			{
				parameters.Nr("authdatabase", props.gc("authdatabase"));
			}

			if (!MongoHelper.PX(props.gc("usessl")))
			{
				parameters.Nr("usessl", props.gc("usessl"));
			}

			if (!MongoHelper.PX(props.gc("maxresults")))
			{
				parameters.Nr("maxresults", props.gc("maxresults"));
			}

			if (!MongoHelper.PX(props.gc("SlaveOK")))
			{
				parameters.Nr("slaveok", props.gc("SlaveOK"));
			}
			if (!MongoHelper.PX(props.gc("ReadPreference")))
			{
				parameters.Nr("readpreference", props.gc("ReadPreference"));
			}
			if (!MongoHelper.PX(props.gc("FlattenObjects")))
			{
				parameters.Nr("flattenobjects", props.gc("FlattenObjects"));
			}
			if (!MongoHelper.PX(props.gc("FlattenArrays")))
			{
				parameters.Nr("flattenarrays", props.gc("FlattenArrays"));
			}

			if (!MongoHelper.PX(props.gc("StrictMode")))
			{
				parameters.Nr("strictmode", props.gc("StrictMode"));
			}
			if (!MongoHelper.PX(props.gc("GenerateInsertId")))
			{
				parameters.Nr("generateinsertid", props.gc("GenerateInsertId"));
			}

			// Called between the fixed properties and Location/InternalConfig, so it sees every
			// earlier copy in parameters but not those two.
			MongoHelper.Bq(parameters, props);

			if (!MongoHelper.PX(props.gc("Location")))
			{
				parameters.Nr("location", props.gc("Location"));
			}
			if (!MongoHelper.PX(props.gc("InternalConfig")))
			{
				parameters.Nr("internalconfig", props.gc("InternalConfig"));
			}

		}
	}

}
