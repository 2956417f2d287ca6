/*
 * Runs an LDAP search. fi stores the parameters in m, creates a pf client tied to this instance,
 * and calls W with "search" to set up the connection. After Y applies authentication, it loads the
 * client with the base DN, scope, optional column-to-format and column-to-encoding maps, limits,
 * sort order, returned attributes and filter. It then calls M and g, sets A when ccf.K() is 0, and
 * closes the connection with h. ed returns the rsb:info markup that describes the accepted inputs
 * and the outputs.
 */
namespace zenbeRia {

using System;

	internal class Lea : Len, pO {
		#region Input\Output

		public string ed() {
			string info = @"<rsb:info desc='Search the directory server using the base object specified in dn, using filter.'>" + Q +
				@"<input name=authdn             desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />" +
				@"<input name=password           desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />" +
				@"<input name=dn                 desc='The path on the server to perform the search operation on.  Leaving this attribute empty will cause the operation to do a DSE Search (Directory Specific Entries).' default='' />" +
				@"<input name=filter             desc='The filter to use for searching.'  required=true default='objectClass=*'/>" +
				@"<input name=sortAttributes     desc='The string of attribute names to sort on. Example: age -cn' />" +
				@"<input name=limitAttributes#   desc='Limits search results so only the specified attributes will be returned.' />" +
				@"<input name=returnValues       desc='Whether or not to return attribute values, or just the attribute name.' values='TRUE,FALSE' default='TRUE'/>" +
				@"<input name=scope              desc='Controls the scope of LDAP search operations. Values can be BASEOBJECT, SINGLELEVEL, WHOLESUBTREE.' values='BASEOBJECT,SINGLELEVEL,WHOLESUBTREE' default='BASEOBJECT' required=true/>" +
				@"<input name=pageSize           desc='The maximum number of results per page. This is done internally, and simply determines how many records get returned by the server at a time.  A value of 0 will attempt to get all the records back in a single page.' default='250' />" +
				@"<input name=sizeLimit          desc='Maximum number of entries that can be returned by the next search operation.  A value of 0 means that no size limits are in effect for the search.' default='0'/>" +
				@"<input name=timeLimit          desc='A time limit for the next search operation (in seconds).  A value of 0 means that no time limits are in effect for the search.' default='0'/>" +
				@"<input name=pushDataFormat#    desc='The format to push the data in.' options='HASH,DELIMITED,BYCOLUMN'/>" +
				@"<input name=pushDataFormatCol# desc='The corresponding columnName for the pushDataFormat.' />" +
				@"<input name=encodingType#      desc='The encoding type of the corresponding encodingColumn' options='BASE64,UTF8' />" +
				@"<input name=encodingCol#       desc='The encoding column of the corresponding encodingType' />" +
				@"<input name=delimiter          desc='If pushing data as delimited, this sets the delimiter character' default=';' />" +
				@"<output name=*                 desc='Attribute values.  If there is more than one value, the attribute names are followed by an index that specifies their position in the value list.'/>" +
				@"<output name=dn                desc='The Distinguished Name of the entry.'/>" +
				@"</rsb:info>";
			// Return the INFO value.
			return info;
		}

		#endregion

		#region Fields

		internal LQL resultList = new LQL();

		#endregion

		#region Class Implementation
		public void fi(Lfa vmeProps) {
			// Set the value for parameters member.
			m = vmeProps;

			// Create the PropertyClient instance.
			ccf = new pf(this);
			// Set the command for the property client to LDAP.
			cci = "search";

			// Create the connection.
			W(cci);

			// Set the authentication properties.
			Y();

			// Set the DN to search from.
			ccf.E(vmeProps.TU("dn"));

			// Set the scope.
			String scope = Lic.K(vmeProps.TU("scope").ToLower(), "");
			// The scope text is lowercased before matching, so "SingleLevel" and "WHOLESUBTREE"
			// both match. singlelevel gives 1 and wholesubtree gives 2; anything else, including
			// BASEOBJECT or an empty value, gives 0.
			if (scope.Equals("singlelevel")) { // An LDAP setting called "singlelevel"
				ccf.P(1);
			}
			else if (scope.Equals("wholesubtree")) { // An LDAP setting.
				ccf.P(2);
			}
			else {
				ccf.P(0);
			}

			// The format and column entries are paired by position, so their counts must be equal
			// before e is built. For example, pushDataFormatCol value "Mail" paired with
			// pushDataFormat value "DELIMITED" stores key "mail" with value "DELIMITED";
			// lowercasing the key makes the column side case-insensitive.
			if (vmeProps.TO("pushDataFormat") > 0) {
				if (vmeProps.TO("pushDataFormat") != vmeProps.TO("pushDataFormatCol")) {
					throw Lek.S("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.");
				}
				e = new LQQ();
				for (int i = 0; i < vmeProps.TO("pushDataFormat"); i++) {
					e.Y(vmeProps.ew("pushDataFormatCol", i).ToLower(), vmeProps.ew("pushDataFormat", i));
				}
			}

			// Set the type of encoding the output property values should be in.
			if (vmeProps.TO("encodingType") > 0) {
				// This works like the push-format map: encodingCol values, lowercased, become keys
				// in ccm and the matching encodingType values become their entries. Unequal counts
				// throw before any entry is added.
				if (vmeProps.TO("encodingType") != vmeProps.TO("encodingCol")) {
					throw Lek.S("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.");
				}
				ccm = new LQQ();
				for (int i = 0; i < vmeProps.TO("encodingType"); i++) {
					ccm.Y(vmeProps.ew("encodingCol", i).ToLower(), vmeProps.ew("encodingType", i));
				}
			}

			// Set the timeLimit property.
			int timeLimit = Lic.I(vmeProps, "timeLimit", "ldap:search");
			int pageSize = Lic.I(vmeProps, "pagesize", "ldap:search");
			// The size limit goes into the inherited field U rather than a local, so it is also
			// available outside this method; here it is used only in the log line below.
			U = Lic.I(vmeProps, "sizeLimit", "ldap:search");
			string sortAttributes = Lic.K(vmeProps.TU("sortAttributes"), "");
			string filter = Lic.K(vmeProps.TU("filter"), "");
			ccf.kM(sortAttributes);
			ccf.Z(timeLimit);
			ccf.Q(pageSize);
			// returnValues is read with true as its default, so attribute values are returned
			// unless the input says otherwise.
			ccf.S(Lic.F(vmeProps.TU("returnValues"), true));

			// The attribute names are logged at level 3 as a single tab-separated line. The l("")
			// call after the loop ends that line.
			l("LDAP Search: LimitAttributes: ", 3, true, false, true);
			for (int i = 0; i < vmeProps.TO("limitAttributes"); i++) {
				// Push each element of the expected list as an attribute to limit. 
				ccf.I(vmeProps.ew("limitAttributes", i));	  
				l(vmeProps.ew("limitAttributes", i) + "\t", 3, false, false, false);
			}
			l("", 3, true, false, false);

			l("LDAP Search: Filter='" + filter + "' Sort='" + sortAttributes + "' PageSize='" + pageSize + "' SearchSize='" + U + "' TimeLimit='" + timeLimit + "'", 3, true, false, true);
			// The filter is set last, after every other search option, and M then runs the search.
			ccf.kR(filter);
			// Perform the search.
			M();

			// Perform the task.
			g();

			// Evaluate the result.
			if (ccf.K() == 0) A = true;

			// Close the connection.
			h();
		}
		#endregion
	}
}
