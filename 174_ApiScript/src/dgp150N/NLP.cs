/*
 * Copies the database connection settings of the current language service onto a target item. Each
 * setting is copied only when NSQ.Pa reports it as non-empty. The server setting is required, and
 * its absence throws an NaQ. Several settings are read under mixed-case names such as SlaveOK and
 * ReadPreference but written under lower-case names. NSQ.vU is given the target and connection
 * after GenerateInsertId and before Location, so the order of copies is fixed.
 */
namespace dgp150N
{
	internal class NLP
	{
		/// <summary>
		/// The _connection item is used without a null check, so the language service must hold
		/// one.
		/// </summary>
		public static void p(dgp134N.NaF context, dgp140N.NIQ target)
		{
			dgp140N.NkN languageService = (dgp140N.NkN)context.gT("language.service");
			dgp140N.NIQ connection = languageService.gw("_connection");
			// NSQ.Pa reads as a null-or-empty test here. An absent user or password leaves the
			// target's own value unchanged.
			bool flag = dgp129N.NSQ.Pa(connection.GetAttr("user"));
			if (!flag)
			{
				target.SetAttr("user", connection.GetAttr("user"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("password"));
			if (!flag)
			{
				target.SetAttr("password", connection.GetAttr("password"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("server"));
			if (!flag)
			{
				target.SetAttr("server", connection.GetAttr("server"));
			}
			else
			{
				// Settings copied before the server check, such as user and password, are already
				// on the target when this throws.
				throw new dgp129N.NaQ("MongoDBError", "The Server must be specified.");
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("port"));
			if (!flag)
			{
				target.SetAttr("port", connection.GetAttr("port"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("database"));
			if (!flag)
			{
				target.SetAttr("database", connection.GetAttr("database"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("authdatabase"));
			if (!flag)
			{
				target.SetAttr("authdatabase", connection.GetAttr("authdatabase"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("usessl"));
			if (!flag)
			{
				target.SetAttr("usessl", connection.GetAttr("usessl"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("maxresults"));
			if (!flag)
			{
				target.SetAttr("maxresults", connection.GetAttr("maxresults"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("SlaveOK"));
			if (!flag)
			{
				target.SetAttr("slaveok", connection.GetAttr("SlaveOK"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("ReadPreference"));
			if (!flag)
			{
				target.SetAttr("readpreference", connection.GetAttr("ReadPreference"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("FlattenObjects"));
			if (!flag)
			{
				target.SetAttr("flattenobjects", connection.GetAttr("FlattenObjects"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("FlattenArrays"));
			if (!flag)
			{
				target.SetAttr("flattenarrays", connection.GetAttr("FlattenArrays"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("StrictMode"));
			if (!flag)
			{
				target.SetAttr("strictmode", connection.GetAttr("StrictMode"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("GenerateInsertId"));
			if (!flag)
			{
				target.SetAttr("generateinsertid", connection.GetAttr("GenerateInsertId"));
			}
			dgp129N.NSQ.vU(target, connection);
			flag = dgp129N.NSQ.Pa(connection.GetAttr("Location"));
			if (!flag)
			{
				target.SetAttr("location", connection.GetAttr("Location"));
			}
			flag = dgp129N.NSQ.Pa(connection.GetAttr("InternalConfig"));
			if (!flag)
			{
				target.SetAttr("internalconfig", connection.GetAttr("InternalConfig"));
			}
		}
	}
}
