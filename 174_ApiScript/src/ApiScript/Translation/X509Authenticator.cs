/*
 * Authenticates a connection with a one-off command sent to ProtocolConstants.CommandCollection on
 * the given database. The command carries authenticate, the MONGODB-X509 mechanism and, from
 * server 5.1 on, $db. Authenticate reads the first reply through a CursorFetcher and checks it
 * with IsOk. It reports any failure, including exceptions, as text in the supplied builder and
 * returns false instead of throwing.
 */
using System;


namespace ApiScript.Translation {
	internal sealed class X509Authenticator : Authenticator {

		static private string AuthenticateKey = "authenticate";
		static private string MechanismKey = "mechanism";
		static private string MechanismName = "MONGODB-X509";

		public X509Authenticator(MongoConnection connection) : base(connection) {
		}

		public override bool Authenticate(string db, PathBuilder failreason) {
			bool r = false;
			try {
				FindRequest2 request = new FindRequest2(db, ProtocolConstants.CommandCollection, Connection.GetSettings().SlaveOk);
				request.LimitValue = -1;
				byte[] command = BuildAuthenticateCommand(db);
				request.Query = command;
				CursorFetcher fuc = new CursorFetcher(Connection, request, new PooledCursorFactory(Connection.GetSettings(), FieldKeys));
				fuc.MoveNext();
				bool z = !IsOk(fuc, 0);
				if (!z) {
					r = true;
				}
				else {
					// The failure text includes the reply's values at positions 1 and 2.
					failreason.MN(ErrorMessages.Format("Authentication failed, {0}, {1}.", new object[] { fuc.GetValue(1), fuc.GetValue(2) }));
				}
				fuc.Close();
			}
			catch (Exception t) {
				failreason.MN(StringHelper.sY(t));
			}
			return r;
		}

		private byte[] BuildAuthenticateCommand(string db) {
			
			// The document has no credential field; only the mechanism name is sent.
			BsonWriter builder = new BsonWriter(null);
			builder.BeginDocument();
			builder.BeginSimpleElement(AuthenticateKey, 1);
			builder.SetValue("1");
			builder.EndElement();
			builder.BeginSimpleElement(MechanismKey, 2);
			builder.SetValue(MechanismName);
			builder.EndElement();
			if (Connection.GetSettings().MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
				builder.BeginSimpleElement("$db", 2);
				builder.SetValue(db);
				builder.EndElement();
			}
			builder.EndDocument();
			byte[] r = builder.ToByteArray();
			return r;
		}

	}
}
