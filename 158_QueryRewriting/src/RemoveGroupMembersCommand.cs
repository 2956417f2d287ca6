/*
 * Removes users from a group by rewriting the group's Member column through the SQL layer rather
 * than by an LDAP modify. Execute stores the connection and group id in fields and validates
 * GroupId and UserDNs. RemoveMembers then reads the current members, takes out the DNs resolved
 * from UserDNs and writes back what is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
namespace QueryRewriting {
  internal class RemoveGroupMembersCommand : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}

		/// <summary>
		/// Set by Execute before RemoveMembers runs, which reads both fields.
		/// </summary>
		internal DataConnection connection;
		internal string groupId;

    public void Execute(IFileSystemView proceduredata) {
      this.proceduredata = proceduredata;

			connection = (DataConnection)proceduredata.GetContext("connection");
		connection.Info("opName", "RemoveMembersFromGroup");

		    if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("GroupId"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "GroupId");
		    }

		    if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("UserDNs"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "UserDNs");
		    }
			groupId = this.proceduredata.GetParam("GroupId");

		RemoveMembers();
		proceduredata.AddResultKey("Success", "True");
		proceduredata.EmitResults();

    }

	private void RemoveMembers() {
		ValueList<string> currentUsers = GetGroupMembers(connection, groupId);
		System.Exception e;
		IStringList[] dbListOfRemoveMembers;
		try {
			// Resolves the UserDNs input into entries; any failure is rethrown as a driver
			// exception.
			dbListOfRemoveMembers = LdapSearcher.GetMembers(connection.GetRowSetter(), proceduredata.GetParam("UserDNs"), null, null, true, true);
		} catch (System.Exception e2) {
			e = e2;
			throw ExceptionFactory.NewDriverException(e);
		}

		IEnumerator itr = dbListOfRemoveMembers.GetEnumerator();
		while(itr.MoveNext()) {
			IStringList userdbObj = (IStringList)itr.Current;
			// A dn value may hold several DNs separated by ';', and each of them is removed from
			// the current list.
			string[] userDNs = StringUtil.Split(userdbObj.GetKeyByName("dn"), ';');
			for(int j = 0; j < userDNs.Length; ++j) {
				currentUsers.Remove(userDNs[j]);
			}
		}

		// Joins the remaining members with ';' and trims the trailing one; for members a, b and c
		// with b removed this gives "a;c".
		string mStr = "";
		foreach (string member in currentUsers) {
			mStr = mStr + member + ";";
		}
		if (StringUtil.EndsWith(mStr, ";", true)) {
			mStr = StringUtil.Rtrim(mStr, ';');
		}
		CommandParameters dataParameters = new CommandParameters();
		string template = "";
		// When no members remain, Member is set to NULL instead of an empty string; @userDNs is
		// still added but that template does not use it.
		if (StringUtil.IsNullOrEmpty(mStr)) {
			template = "UPDATE Group Set Member = NULL Where Id = @group";
		} else {
			template = "UPDATE Group Set Member = @userDNs Where Id = @group";
		}
		dataParameters.Add(new DbParameter2("@group", DbType.String, groupId));
		dataParameters.Add(new DbParameter2("@userDNs", DbType.String, mStr));
		try {
			QueryCommandBase qp = connection.QueryPool().GetQueryProcessor(connection, 1, template);
			qp.Execute(dataParameters);
		} catch (System.Exception ex) {
			e = ex;
			throw ExceptionFactory.NewDriverException(e);
		}
	}
  }
}
