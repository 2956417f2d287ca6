/*
 * Carries one ODBC diagnostic record: native error, SQLSTATE and message, plus optional connection
 * and server names. It derives the class and subclass origin strings from the SQLSTATE. No method
 * changes an instance after it is returned; WithNames and WithMessage build new records instead.
 */
using System;
namespace fi230D {
/// <summary>
/// A single diagnostic record; the connection and server names are set only on copies made by
/// WithNames, and WithMessage keeps them.
/// </summary>
internal sealed class OdbcDiagnostic {
    private int nativeError;
    private string sqlState;
    private string message;
    private string connectionName;
    private string serverName;
    public OdbcDiagnostic(int nativeError, string sqlState, string message)
    {
        this.nativeError = nativeError;
        this.sqlState = sqlState;
        this.message = message;
    }
    /// <summary>
    /// Copies only the three core fields, so the names start null until WithNames fills them.
    /// </summary>
    private OdbcDiagnostic(OdbcDiagnostic source)
    {
        this.nativeError = source.nativeError;
        this.sqlState = source.sqlState;
        this.message = source.message;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetNativeError()
    {
        return this.nativeError;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetSqlState()
    {
        return this.sqlState;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetMessage()
    {
        return this.message;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetConnectionName()
    {
        return this.connectionName;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetServerName()
    {
        return this.serverName;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetClassOrigin()
    {
        string origin;
        // A SQLSTATE that starts with "IM" in any case, such as "IM002" or "im002", gives "ODBC
        // 3.0". A null state or any other state, such as "HY000", gives "ISO 9075".
        bool iso = this.sqlState == null || !this.sqlState.StartsWith("IM", System.StringComparison.InvariantCultureIgnoreCase);
        if (!iso) 
        {
            origin = "ODBC 3.0";
        }
        else
        {
            origin = "ISO 9075";
        }
        return origin;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetSubclassOrigin()
    {
        string[] odbcStates;
        string origin;
        string[] states = new string[] {
            "01S00", "01S01", "01S02", "01S06", "01S07", "07S01", "08S01",
            "21S01", "21S02", "25S01", "25S02", "25S03", "42S01", "42S02",
            "42S11", "42S12", "42S21", "42S22", "HY095", "HY097", "HY098",
            "HY099", "HY100", "HY101", "HY105", "HY107", "HY109", "HY110",
            "HY111", "HYT00", "HYT01", "IM001", "IM002", "IM003", "IM004",
            "IM005", "IM006", "IM007", "IM008", "IM010", "IM011", "IM012"
        };
        odbcStates = states;
        // Array.IndexOf matches exactly and case-sensitively. So "42S02" gives "ODBC 3.0", while
        // "42s02", "42000" or a null state give "ISO 9075".
        origin = System.Array.IndexOf<string>(odbcStates, this.sqlState) > -1 ? "ODBC 3.0" : "ISO 9075";
        return origin;
    }
    public OdbcDiagnostic WithNames(string serverName, string connectionName)
    {
        OdbcDiagnostic copy = new OdbcDiagnostic(this);
        // Null names become empty strings, so the name getters never return null on such a copy.
        // The server name is the first parameter.
        copy.connectionName = connectionName == null ? string.Empty : connectionName;
        copy.serverName = serverName == null ? string.Empty : serverName;
        return copy;
    }
    public OdbcDiagnostic WithMessage(string message)
    {
        // The new record keeps this one's connection and server names.
        OdbcDiagnostic result = new OdbcDiagnostic(this.nativeError, this.sqlState, message);
        result.connectionName = this.connectionName;
        result.serverName = this.serverName;
        return result;
    }
}
}
