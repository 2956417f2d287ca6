/*
 * Runs the stored procedure named by the request's "procedure" value, using parameters from DjV.U
 * and command mode 4, then hands the command and request to DjV.s; failures become DXV with code
 * "executesp".
 */
using System;

namespace rqo150w {
	/// <summary>
	/// Executes the specified stored procedure command.
	/// </summary>
    internal class Der {
		
        public static void V(Duh dll, DXr request, string connectionName) {
			
			DDS connection = null;
			// True only when a named connection was opened here, so connections taken from the
			// request are left open.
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
                string procedure = request.Ib("procedure");
				DVe<DDy> parameters = DjV.U(request);
                DuQ command = DjV.H(connection, procedure, parameters, 4);
				DjV.s(command, request);
			}
            catch (Exception caught) {
				Exception error = caught;
				throw new DXV("executesp", error.Message);
			}
			finally {
				try {
					bool skipClose = (!opened) || connection == null;
					if (!skipClose) {
                        connection.ia();
					}
				}
                catch (Exception caught) {
					Exception error = caught;
					closeError = error;
				}
			}
            // A close failure is rethrown only if the body succeeded, since a body error has
            // already propagated from the catch.
            bool succeeded = closeError == null;
			if (!succeeded) {
				throw new DXV("executesp", closeError.Message);
			}
		}
	}
}
