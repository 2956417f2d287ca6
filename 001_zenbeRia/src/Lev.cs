namespace zenbeRia {

using zenbeRia;

	/// <summary>
	/// Renames an entry: dn selects the entry and newRDN supplies its replacement relative name.
	/// </summary>
	internal class Lev : Len, pO {
		#region Input\Output

		public string ed() {
			string info = @"<rsb:info desc='Perform an LDAP modify RDN operation on the entry specified by DN.'>" + Q +
				@"<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to modify.' source=ldap_admindn required=true/>" +
				@"<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true/>" +
				@"<input name=dn          desc='The DN of the entry to perform an LDAP ModifyRDN operation on (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true/>" +
				@"<input name=newRDN      desc='The new RDN for the entry specified by DN (ex: cn=RenamedEntry).' required=true/>" +
				@"<output name=modified   desc='Boolean type response on whether or not the RDN was modified successfully.'/>" +
				@"</rsb:info>";
			// Return the INFO value.
			return info;
		}

		#endregion

		#region Class Implementation
		public void fi(Lfa vmeProps) {
			// Set the value for parameters member.
			m = vmeProps;

			// Create the PropertyClient instance.
			ccf = new pf(this);
			// Set the command for the property client to LDAP.
			cci = "modifyrdn";

			// Create the connection.
			W(cci);

			// Set the authentication properties.
			Y();

			// Set the name of the record to modify.
			ccf.E(vmeProps.TU("dn"));

			// Set the new RDN path.
			ccf.kc(vmeProps.TU("newRDN"));
				
			// Perform the operation.
			g();

			// Evaluate the result.
			if (ccf.K() == 0) A = true;
			// Code 0 alone counts as a successful rename; otherwise modified stays false and the
			// summary message quotes the code and description.
			vmeProps.ec("resultcode", "" + ccf.K());
			vmeProps.ec("result", ccf.t());
			vmeProps.ec("modified", "" + A);

			// Close the connection.
			h();

			// Finalize all the result values.
			vmeProps.em("The modification was " + (A ? "successful" : "unsuccessful with code " + vmeProps.Tq().GH("resultcode") + ": " + vmeProps.Tq().GH("result")) + ".", null);
		}
		#endregion
	}
}
