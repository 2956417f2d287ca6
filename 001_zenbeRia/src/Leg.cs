namespace zenbeRia {

using zenbeRia;

	/// <summary>
	/// Modifies attributes of one entry; inputs are numbered attrType#1, attrValue#1 and so on, and
	/// each number becomes one modification at index number minus one.
	/// </summary>
	internal class Leg : Len, pO {
		#region Input\Output

		public string ed() {
			string info = @"<rsb:info desc='Perform an LDAP modify operation on the entry specified by DN.'>" + Q +
				@"<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to modify attributes.' source=ldap_admindn required=true/>" +
				@"<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />" +
				@"<input name=dn            desc='The DN of the entry to be modified on the server (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true />" +
				@"<input name=attrType#     desc='The attribute type to be modified.' required=true />" +
				@"<input name=attrValue#    desc='The new attribute value for the attribute specified in attribute type.'  required=true />" +
				@"<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />" +
				@"<input name=attrModOp#    desc='The modification to perform on the attribute specified in attrtype.  Accepted values are ADD, DELETE, or REPLACE.' values='ADD,DELETE,REPLACE' required=true  default='ADD'/>" +
				@"<output name=success      desc='Indicates whether the attributes were modified successfully or not.'/>" +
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
			cci = "modify";

			// Create the connection.
			W(cci);

			// Set the authentication properties.
			Y();

			// Loop through the values of operation and attributes.
			int i = 1;
			// A do-while runs the first modification even when attrType#1 is absent, so at least
			// one attribute set is always read; the loop stops at the first missing index, so a
			// gap such as #1, #2, #4 drops #4.
			do {
				// Cycle through all operations entered and add
				int modtype = 0;
				// An unrecognized operation leaves modtype at 0, the same as ADD, and a missing
				// attrModOp# value makes ToUpper throw.
				string modOp = vmeProps.TU("attrModOp#" + i).ToUpper();
				if (modOp.Equals("ADD")) {
					modtype = 0;
				} else if (modOp.Equals("DELETE")) {
					modtype = 1;
				} else if (modOp.Equals("REPLACE")) {
					modtype = 2;
				}

				// The comparison is case sensitive and exact, so only "BASE64" takes the
				// decoded-bytes path; any other value, including "base64", sends the text as
				// given.
				if ("BASE64".Equals(vmeProps.TU("attrEncoding#" + i))) {
					// Set the value.
					ccf.I(vmeProps.TU("attrType#" + i));
					// Value and operation are set by position i-1, so they must follow the
					// attribute added just before for the same index.
					ccf.n(i-1, Lic.aW(vmeProps.TU("attrValue#" + i)));
					ccf.u(i-1, modtype);
				}
				else {
					ccf.E(vmeProps.TU("attrType#" + i), vmeProps.TU("attrValue#" + i), modtype);
				}

				// Increment the index.
				i++;
			} while (vmeProps.TU("attrType#" + i) != null);

			// Set the name of the record to modify.
			ccf.E(vmeProps.TU("dn"));
										  

			// Modify the attribute.
			ccf.P();

			// Perform the task.
			g();

			// Evaluate the result.
			if (ccf.K() == 0) A = true;
			// Result code 0 is the only value that sets success; the code and server text are
			// published so the summary message can quote them.
			vmeProps.ec("resultcode", "" + ccf.K());
			vmeProps.ec("result", ccf.t());
			vmeProps.ec("success", "" + A);

			// Close the connection.
			h();

			// Finalize all the result values.
			vmeProps.em(A ? "Entry modified successfully." : "Error " + vmeProps.Tq().GH("resultcode") + ": " + vmeProps.Tq().GH("result"), null);
		}
		#endregion
	}
}
