using System.Data.Odbc;
using EvdeFen.ODBC.DynamicsGP;
namespace calneRen {
/*	<summary>
	Utility class for shared procedure methods
	</summary>	*/
internal class TBr {
	/*	<summary>
		Stores connection properties in the input connection properties table
		</summary>
		<param name='connection'>
		Connection object
		</param>
		<param name='props'>
		Properties table that will contain the connection properties
		</param>	*/
	public static void P(TdN connection, TyG props) {
		TJJ service = (TJJ)connection.CH("language.service");
		TyG settings = service.Ni("_connection");
		bool empty = TSm.Pn(settings.HN("user"));
		if (!empty) {
			props.FL("user", (settings.HN("user")));
		}
		empty = TSm.Pn(settings.HN("password"));
		if (!empty) {
			props.FL("password", (settings.HN("password")));
		}
		empty = TSm.Pn(settings.HN("url"));
		if (!empty) {
			props.FL("url", (settings.HN("url")));
		}
		empty = TSm.Pn(settings.HN("companyid"));
		if (!empty) {
			props.FL("companyid", (settings.HN("companyid")));
		}
		TSm.yD(props, settings);
		empty = TSm.Pn(settings.HN("Location"));
		if (!empty) {
			props.FL("location", (settings.HN("Location")));
		}
		empty = TSm.Pn(settings.HN("InternalConfig"));
		if (!empty) {
			props.FL("internalconfig", (settings.HN("InternalConfig")));
		}
		empty = TSm.Pn(settings.HN("httptestfile"));
		if (!empty) {
			props.FL("__httptestfile", (settings.HN("httptestfile")));
		}
	}
	/*	<summary>
		Gets the connection object identifier
		</summary>
		<param name='connection'>
		Connection object
		</param>
		<return>
		Connection object identifier
		</return>	*/
	public static string E(TdN connection) {
		TJJ service = (TJJ)connection.CH("language.service");
		TyG settings = service.Ni("_connection");
		string result = settings.HN("connectionobject");
		return result;
	}
}
}
