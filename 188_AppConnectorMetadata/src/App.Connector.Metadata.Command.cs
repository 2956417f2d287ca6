/*
 * Declares an abstract DbCommand base that adds an internal Reader field and two abstract hooks
 * each subclass must supply: one producing a ParameterList, and one producing a TableSource from
 * command text.
 */
using System.Data.Common;
using System.Runtime.Remoting;
using System.Runtime; using System.Runtime.CompilerServices; using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace App.Connector.Metadata {
public abstract class DataCommandBase : System.Data.Common.DbCommand {
	internal System.Data.Common.DbDataReader Reader;
	internal abstract ParameterList DeriveParameters();
	internal abstract TableSource GetSqlParser(string cmdText);
	protected DataCommandBase() {
	}
}
}
