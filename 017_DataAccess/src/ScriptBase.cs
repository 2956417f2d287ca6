/*
 * ScriptBase sets up shared request state for operations. Initialize stores the request and its
 * connection, runs StringHelper2.cg and then copies OAuth settings through OAuthSettingsWriter.
 * ResolveProfile turns the profile connection property into a profile id, asking ProfileResolver
 * to look one up when the value is not an integer, and stores the result under _profile.
 * ProfileResolver collects records through its Accept callback while request.HY runs and picks an
 * id from them.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Runtime;

namespace DataAccess
{
  internal class ScriptBase
  {
    protected internal ResultCollection Records = new ResultCollection();
    protected internal ExecutionContext Context = null;
    protected internal ColumnDefinition Connection = null;

    public ScriptBase() { }

    /// <summary>
    /// Context must be set here before ResolveProfile or subclass code reads it.
    /// </summary>
    protected internal void Initialize( ExecutionContext req )
    {
      Context = req;

      Connection = req.vv(  );

      StringHelper2.cg( req.vk(), Connection, false );

      OAuthSettingsWriter.ApplyOAuthSettings( req, Connection );
    }

    /// <summary>
    /// The profile property wins over the stored _profile. A value that int.Parse accepts is used
    /// as is; anything else, including text such as mysite, an out-of-range number or -1 itself, is
    /// sent to ResolveProfileId as a name. With no value at all, the first profile found is used.
    /// </summary>
    protected internal string ResolveProfile(ExecutionContext request, ColumnDefinition connection)
    {
      ScriptingService gls = (ScriptingService) Context.vl( "language.service" );

      ColumnDefinition connProps = (ColumnDefinition)gls.vv("_connection");
      string profile = connProps.CB("profile");

      if (StringHelper2.wU(profile))
      {
        profile = connProps.CB("_profile");
      }

      if (!StringHelper2.wU(profile))
      {
        int iprofile = -1;

        try
        {
          iprofile = int.Parse(profile);
        }
        catch (Exception)
        {
        }

        if (iprofile == -1)
        {
          ProfileResolver prodOB = new ProfileResolver(  );
          profile = prodOB.ResolveProfileId(request, connection, profile);
        }
      }
      else
      {
        ProfileResolver prodOB = new ProfileResolver(  );
        profile = prodOB.ResolveProfileId(request, connection, null);
      }

      // Stored under _profile in the connection properties taken from the language service.
      connProps.kz("_profile", profile);

      return profile;
    }
  }

  internal class ProfileResolver : IQueryResultSink
  {
    private ResultCollection profiles = new ResultCollection(  );

    public ProfileResolver(  ){ }

    /// <summary>
    /// Switches the connection's service to management for the lookup and restores the previous
    /// value afterwards. With a name, the first record whose websiteurl matches the name surrounded
    /// by * wildcards supplies the id, and no match returns an empty string; without a name, the
    /// first record's id is returned. No records at all throws, with a message that names the
    /// profile when one was given.
    /// </summary>
    public string ResolveProfileId( ExecutionContext request, ColumnDefinition connection, string profilename )
    {
      string profileId = "";

      string prevService = connection.CB( "service" );
      connection.kz( "service", "management" );
      request.HY( new ProfilesListConnector(), connection, this );
      connection.kz( "service", prevService );

      if( profiles.I(  ) > 0 )
      {
        if( !StringHelper2.wU( profilename ) )
        {
          for( int p = 0; p < profiles.I(  ); p++ )
          {
            AttributeItem record = (AttributeItem) profiles.U( p );
            string URL = record.U( "websiteurl" ) > 0 ? record.N( "websiteurl" ) : "";

            if( PatternMatcher.I( URL, "*" + profilename + "*" ) )
            {
              profileId = record.N( "id" );
              break;
            }
          }
        }
        else
        {
          profileId = ((AttributeItem) profiles.U( 0 )).N( "id" );
        }
      }
      else
      {
        if( StringHelper2.wU( profilename ) )
        {
          throw new ConversionException( "Google Analytics Error", "No profiles found." );
        }

        throw ErrorMessages.CreateException( "Google Analytics Error", "No profiles found for specified profile '{0}'", new object[] { profilename } );
      }

      // Emptied so a reused resolver starts fresh; only reached when records were found.
      profiles.Clear(  );

      return profileId;
    }

    /// <summary>
    /// Called for each record while request.HY runs; the node is cast to EventCallback.
    /// </summary>
    public void Accept( ColumnDefinition node )
    {
      AttributeItem rs = ((EventCallback) node).A(  );
      profiles.Add( rs );
    }
  }
}
