/*
 * Runs a statement on a connection that is either looked up by name or taken from the request. It
 * writes the row count and the first entry of connection.iu() into the request's output, and
 * reports failures as DXV with code "executestatement". A only gathers the query and parameters
 * and forwards to Y.
 */
using System;

namespace rqo150w {
	/// <summary>
	/// Executes the specified command.
	/// </summary>
    internal class DeM {
		
        public static void A(Duh dll, DXr request, string connectionName) {
			DeM.Y(dll, request, connectionName, request.Ib("query"), DjV.U(request));
		}
		
        public static void Y(Duh dll, DXr request, string connectionName, string query, DVe<DDy> parameters) {
			DDS connection = null;
			DuQ command = null;
			// Set only for a named connection, so the finally block closes just the connections
			// this method opened itself.
			bool opened = false;
			Exception closeError = null;
			try {
				bool hasConnectionName = connectionName != null && connectionName.Length > 0;
				if (!hasConnectionName) {
					connection = DjV.N(request);
				}
                else {
					connection = DjV.e(connectionName);
					dll.N(connection);
					connection.iO();
					opened = true;
				}
				command = DjV.H(connection, query, parameters, 1);
                int rows = 0;
				// Commands that are not Dui leave rows at 0, so the output gets "0".
				bool notCountable = !(command is Dui);
				if (!notCountable) {
                    rows = (command as Dui).Sn();
				}
                DVe<DMV> results = connection.iu();
				DMV output = request.Ij();
				output.pT("rows", string.Concat((object)rows));
				bool hasResults = results != null && results.V() > 0;
				if (hasResults) {
					DjV.V(results.P(0), output);
				}
				request.Ia();
			}
            catch (Exception caught) {
				Exception error = caught;
				throw new DXV("executestatement", error.Message);
			}
			finally {
				if (connection != null) {
					request.IQ().pT("data:connection", connection.ma(false));
				}
				try {
					bool noCommand = command == null;
					if (!noCommand) {
						command.Su();
					}
				}
				catch (Exception caught) {
					Exception error = caught;
					closeError = error;
				}
				try {
					bool skipClose = !opened || connection == null;
					if (!skipClose) {
						connection.ia();
					}
				}
				catch (Exception caught) {
					Exception error = caught;
					closeError = error;
				}
			}
			// Cleanup errors surface only when the body succeeded; if the body threw, its DXV
			// propagates instead. A close error overwrites an earlier command error.
			bool succeeded = closeError == null;
			if (!succeeded) {
				throw new DXV("executestatement", closeError.Message);
			}
		}
	}
}
