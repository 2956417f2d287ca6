/*
 * Holds the fixed settings of one connection target: port, host, database, user name, token and
 * scheme. All of them are set once in the constructor and only read afterwards. Extra settings
 * live in a flat list of names and values that the instance shares with whoever passed it in.
 * ResolveText and ResolveNames hand that list to PropertyListHelper, so lookups here behave the
 * same as in the other resolvers.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
  /// <summary>
  /// Describes a connection target with an associated property list.
  /// </summary>
  internal sealed class ConnectionDescriptor2 : ITextResolver {
    private readonly short _port;

    private readonly String _host;
    private readonly String _database;
    private readonly String _userName;
    private readonly String _token;
    private readonly String _scheme;

    /// Additional properties as name/value pairs.
    private readonly System.Collections.Generic.IList<String> _properties;

    /// <summary>
    /// Constructs ConnectionDescriptor2
    /// </summary>
    public ConnectionDescriptor2(short port, String host, String database, String userName, String token,
      String scheme, System.Collections.Generic.IList<String> properties) {
      _port = port;

      _host = host;
      _database = database;
      _userName = userName;
      _token = token;
      _scheme = scheme;
      _properties = properties;
    }

    public short GetPort() {
      return _port;
    }

    public String GetHost() {
      return _host;
    }

    public String GetDatabase() {
      return _database;
    }

    public String GetUserName() {
      return _userName;
    }

    public String GetToken() {
      return _token;
    }

    public String GetScheme() {
      return _scheme;
    }

    /// <summary>
    /// Matches the name without regard to case and, failing that, tries it again with an "OTHER:"
    /// prefix; returns null when neither is found or the list is null.
    /// </summary>
    public String ResolveText(String propertyName) {
      return PropertyListHelper.FindValue(_properties, propertyName);
    }

    public String[] ResolveNames() {
      return PropertyListHelper.GetKeys(_properties);
    }
  }
}
