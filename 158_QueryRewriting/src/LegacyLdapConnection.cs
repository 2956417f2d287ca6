/*
 * An obsolete-marked LdapBaseConnection with no members of its own. Both constructors defer to the
 * base, the second after casting sess to ICredentialProvider.
 */
using System;
using System.Security.Permissions;
using System.Configuration.Assemblies;
namespace QueryRewriting
{
[Obsolete]
internal class LegacyLdapConnection : LdapBaseConnection
{
	[Obsolete]
	public LegacyLdapConnection():base(){}
	[Obsolete]
	public LegacyLdapConnection(ICredentialHost sess):base(((ICredentialProvider)sess)){}
	
} // class LegacyLdapConnection
} // namespace QueryRewriting
