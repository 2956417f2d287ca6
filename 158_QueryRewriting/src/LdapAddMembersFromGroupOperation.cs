/*
 * Adds directory users to a group's member list that is kept in a database table. Execute checks
 * that GroupId and UserDNs were given, and UpdateGroupMembers then reads the stored list through
 * GetGroupMembers and looks up the UserDNs through LdapSearcher.c. Each returned DN that is not
 * yet present is appended, and the joined list is written back with an UPDATE. Success is set to
 * True only after the update returns, and any database or lookup failure is rethrown through
 * ExceptionFactory.u.
 */
using System;
using System.Security.Permissions;
using System.Configuration.Assemblies;
namespace QueryRewriting
{
internal class LdapAddMembersFromGroupOperation : LdapOperationBase, IPathProvider
{
	/// <summary>
	/// Taken from the input's "connection" value, and both the read and the update run on it.
	/// </summary>
	internal DataConnection Connection;
	internal string GroupId=null;
	
	public String GetDescription(){String description="";return description;}
public void Execute(IFileSystemView input)
    {
    	base.H= input;
		this.Connection= (DataConnection)input.HV("connection");
        this.Connection.G("opName", "AddMembersFromGroup");
        if (StringUtil.uu(input.Xa("GroupId")))
        {
            throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", new Object[] {
            "GroupId"
        });
        }
        if (StringUtil.uu(input.Xa("UserDNs")))
        {
            throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", new Object[] {
            "UserDNs"
        });
        }
        GroupId = base.H.Xa("GroupId");
        UpdateGroupMembers();
        input.lg("Success", "True");
        input.ac();
    }

    private void UpdateGroupMembers()
    {
        ItemList<string> members= GetGroupMembers(Connection, GroupId);
        IStringList[] users;
        try{
        	users= LdapSearcher.c(Connection.GetRowSetter(), base.H.Xa("UserDNs"), null, null, true, true);
		}
		catch(Exception ex)
		{
		throw ExceptionFactory.u(ex);
		}
        foreach(IStringList user in users)
        {
        	// One result's dn value may hold several DNs separated by ';', so each one is checked
        	// on its own.
        	string[] adds= StringUtil.Fa(user.Hg("dn"), ';');
        	foreach(string dn in adds)
        	{
        		// Existing members keep their order and new DNs go at the end. Because the check
        		// runs against the growing list, a DN returned for two users is added once.
        		if (!StringUtil.aO(members, dn, true)) { members.Add(dn); }
			}
       	}
		string memberList="";
		foreach(string str in members)
		{
			// Every member gets a trailing ';', so members a and b give "a;b;", and the next check
			// deals with that trailing separator.
			memberList= memberList + str + ";";
		}
		if (StringUtil.ac(memberList, ";", true)) { memberList = StringUtil.En(memberList, ';'); }
		CommandParameters odp=new CommandParameters();
        string sql = "UPDATE Group Set Member = @userDNs Where Id = @group";
        // Both values go in as parameters, not as text joined into the SQL.
        odp.Add(new DbParameter2("@group", (int) 16, GroupId));
        odp.Add(new DbParameter2("@userDNs", (int) 16, memberList));
        try
        {
        	QueryCommandBase qdp= Connection.Uy().KX(this.Connection, 1, sql);
            qdp.Execute(odp);
        }
        catch (Exception ex)
        {
        	throw ExceptionFactory.u(ex);
        }
    }
	}// class LdapAddMembersFromGroupOperation.

}// namespace QueryRewriting.
