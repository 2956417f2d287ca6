/*
 * Keeps a table of user-facing error messages and builds the error objects that are thrown with
 * them. The static W instance is created once and filled in its constructor. X passes W, together
 * with a context, a message template and arguments, to PcY.I. bz looks a template up in the table
 * when the language equals PcY.bxw. The login and logout operations throw through X, for example
 * PrL.X("Login", ...) when the account id is missing.
 */
using System;

namespace dno150U
{
    /// <summary>
    /// The constructor is protected internal, so instances can only be made inside the assembly or
    /// by subclasses; the shown code uses the single static W.
    /// </summary>
    internal class PrL : gI
{
    #region Public Members

    /// <summary>
    /// Returns message unchanged unless language equals PcY.bxw and the table has an entry for it;
    /// a null lookup also falls back to the input. For example, "The {0} table is not defined." in
    /// language PcY.bxw returns the stored text, and in any other language returns the argument as
    /// given.
    /// </summary>
    public String bz(String language, String message)
            {
                String text = message;
                // Equals is called on the language argument, so a null language throws a
                // NullReferenceException here.
                if (language.Equals(PcY.bxw))
                {
                    String translated = messages.Q(message);
                    if (translated != null)
                    {
                        text = translated;
                    }
                }
                return text;
            }

    #endregion
    #region Static Methods

    /// <summary>
    /// Builds the error but does not throw it; callers write throw PrL.X(...), which compiles only
    /// because PnT is an exception type. The shared W instance is passed to PcY.I along with the
    /// context, message and arguments.
    /// </summary>
    public static PnT X(string context, string message, params object[] args)
        {
            PnT error = PcY.I(W, context, message, args);

            return error;
        }

    #endregion

    /// <summary>
    /// Fills the table once. The keys are the message templates that callers pass to X, and most
    /// values equal their keys. Keys keep their {0} and {1} placeholders, so a lookup in bz only
    /// matches the unfilled template; text that already has values substituted comes back
    /// unchanged.
    /// </summary>
    protected internal PrL() : base()
            {
                // The field initializer sets messages to null before this body runs, so this
                // assignment is what gives bz a table.
                this.messages = new PeZ<String, String> ();
    
                this.messages.X("An account must be specified in order to login to NetSuite.", "An account must be specified in order to login to NetSuite.");
                this.messages.X("Specify a value for {0}", "Specify a value for {0}");
                this.messages.X("An HTTPS URL must be used in order to connect to NetSuite Web Services.", "An HTTPS URL must be used in order to connect to NetSuite Web Services.");
                this.messages.X("Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.");
                this.messages.X("Specify the user, password, and account Id to authenticate to NetSuite.", "Specify the user, password, and account Id to authenticate to NetSuite.");
                this.messages.X("NetsuiteMetadataFolder must be specified.", "NetsuiteMetadataFolder must be specified.");
                this.messages.X("The URL {0} could not be parsed. The URL must end with .xsd.", "The URL {0} could not be parsed. The URL must end with .xsd.");
                this.messages.X("The type {0} for element {1} was not recognized.", "The type {0} for element {1} was not recognized.");
                this.messages.X("The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");
                // Joins a message and an inner exception's text: {0}="Timeout" and {1}="Socket
                // closed" format to Timeout, a line break, then " Inner Exception: Socket closed".
                this.messages.X("{0}\r\n Inner Exception: {1}", "{0}\r\n Inner Exception: {1}");
    
                // The bounds stated in this message are 10 and 1000, and both are allowed.
                this.messages.X("The page size for searches must be at least 10 and can be no greater than 1000.", "The page size for searches must be at least 10 and can be no greater than 1000.");
                this.messages.X("The {0} table is not defined.", "The {0} table is not defined.");
                this.messages.X("Error when reading information about the columns.", "Error when reading information about the columns.");
                this.messages.X("Error when reading the table metadata.", "Error when reading the table metadata.");
                this.messages.X("A valid path could not be determined given the table model.", "Error when reading the table metadata.");
                this.messages.X("The aggregate is not valid XML.", "The aggregate is not valid XML.");
                this.messages.X("The name of the temporary table used to perform the bulk operation could not be determined.", "The name of the temporary table used to perform the bulk operation could not be determined.");
                this.messages.X("The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.");
                this.messages.X("A table could not be found that matches {0}.", "A table could not be found that matches {0}.");
                this.messages.X("Only one table was requested, yet information for multiple tables was returned when searching for {0}", "Only one table was requested yet information for multiple tables was returned when searching for {0}");
                this.messages.X("The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.");
                this.messages.X("Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.");
                this.messages.X("Both a SearchType and a SavedSearchId must be specified to execute a saved search.", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
                this.messages.X("A TableName must be specified to retrieve column information.", "A TableName must be specified to retrieve column information.");
                this.messages.X("Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", "Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.");
                this.messages.X("The column {0} can only have one value specified in the criteria.", "The column {0} can only have one value specified in the criteria.");
                this.messages.X("Functions can not be used to filter results at this time.", "Functions can not be used to filter results at this time.");
                this.messages.X("Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", "Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.");
                this.messages.X("Unknown attribute or element {0} specified for the record reference {1}.", "Unknown attribute or element {0} specified for the record reference {1}.");
                this.messages.X("At most only two criteria may be specified for {0}.", "At most only two criteria may be specified for {0}.");
                this.messages.X("Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.");
                // Keys are matched exactly, punctuation included, so the trailing semicolon is
                // part of this key.
                this.messages.X("GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;");
            }

    /// <summary>
    /// Maps each message template to its display text; it is null only until the constructor body
    /// runs.
    /// </summary>
    private PeZ<String, String> messages = null;

    /// <summary>
    /// Created during static initialization of PrL, so the table exists before X first reads W;
    /// every shown caller reaches it through PrL.X.
    /// </summary>
    public static PrL W = new PrL();
}
}
