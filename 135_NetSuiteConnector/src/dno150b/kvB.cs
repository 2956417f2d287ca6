/*
 * Holds the connector's table of error messages and builds error objects from it. A single shared
 * instance, U, is created when the class is first used, and its constructor fills the table with
 * message texts, each stored under its own English wording as the key. fZ returns the table entry
 * for a message when the requested language equals kJJ.P and the text is found; otherwise it
 * returns the message unchanged. q hands U, an error name, a message key and format arguments to
 * kJJ.T and returns the resulting kle, which callers such as kvR and kvY then throw.
 */
using System;
using System.Windows.Forms;

namespace dno150b {
  class kvB : HJ {
    /// <summary>
    /// Single shared instance, built once when U is initialised; q passes it to kJJ.T so each error
    /// is tied to this message table.
    /// </summary>
    public static kvB U=new kvB();

    /// <summary>
    /// Maps a message text to the text returned for the language checked in fZ; it is filled only
    /// in the constructor and read only by fZ.
    /// </summary>
    kBx<string, string> messages = null;
    protected internal kvB(){
      // Each V call pairs a key with the text returned for it. The keys are the exact strings
      // callers pass as messages, so if a key is changed here it no longer matches its callers,
      // and fZ falls back to the caller's own text.
      messages=new kBx<string, string>();
      messages.V("An account must be specified in order to login to NetSuite.", "An account must be specified in order to login to NetSuite.");
      messages.V("Specify a value for {0}", "Specify a value for {0}");
      messages.V("An HTTPS URL must be used in order to connect to NetSuite Web Services.", "An HTTPS URL must be used in order to connect to NetSuite Web Services.");
      messages.V("Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.");
      messages.V("Specify the user, password, and account Id to authenticate to NetSuite.", "Specify the user, password, and account Id to authenticate to NetSuite.");
      messages.V("NetsuiteMetadataFolder must be specified.", "NetsuiteMetadataFolder must be specified.");
      messages.V("The URL {0} could not be parsed. The URL must end with .xsd.", "The URL {0} could not be parsed. The URL must end with .xsd.");
      messages.V("The type {0} for element {1} was not recognized.", "The type {0} for element {1} was not recognized.");
      messages.V("The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");
      // Used by kvR when a REST call fails and an error message was read from the response: {0}
      // receives the exception text and {1} the server's message.
      messages.V("{0}\r\n Inner Exception: {1}", "{0}\r\n Inner Exception: {1}");
      messages.V("The page size for searches must be at least 10 and can be no greater than 1000.", "The page size for searches must be at least 10 and can be no greater than 1000.");
      messages.V("The {0} table is not defined.", "The {0} table is not defined.");
      messages.V("Error when reading information about the columns.", "Error when reading information about the columns.");
      messages.V("Error when reading the table metadata.", "Error when reading the table metadata.");
      messages.V("A valid path could not be determined given the table model.", "A valid path could not be determined given the table model.");
      messages.V("The aggregate is not valid XML.", "The aggregate is not valid XML.");
      messages.V("The name of the temporary table used to perform the bulk operation could not be determined.", "The name of the temporary table used to perform the bulk operation could not be determined.");
      messages.V("The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.");
      messages.V("A table could not be found that matches {0}.", "A table could not be found that matches {0}.");
      // Key and value differ here: the key has a comma after "requested" and the stored text does
      // not, so fZ returns the wording without the comma.
      messages.V("Only one table was requested, yet information for multiple tables was returned when searching for {0}", "Only one table was requested yet information for multiple tables was returned when searching for {0}");
      messages.V("The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.");
      messages.V("Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.");
      messages.V("Both a SearchType and a SavedSearchId must be specified to execute a saved search.", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
      messages.V("A TableName must be specified to retrieve column information.", "A TableName must be specified to retrieve column information.");
      messages.V("Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", "Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.");
      messages.V("The column {0} can only have one value specified in the criteria.", "The column {0} can only have one value specified in the criteria.");
      messages.V("Functions can not be used to filter results at this time.", "Functions can not be used to filter results at this time.");
      messages.V("Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", "Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.");
      messages.V("Unknown attribute or element {0} specified for the record reference {1}.", "Unknown attribute or element {0} specified for the record reference {1}.");
      messages.V("At most only two criteria may be specified for {0}.", "At most only two criteria may be specified for {0}.");
      messages.V("Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.");
      messages.V("GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;");
    }
    
    /// <summary>
    /// Returns the stored text only when language equals kJJ.P and the lookup gives a non-null
    /// result. For any other language, or a message missing from the table, the input is returned
    /// as given. language must not be null, since Equals is called on it.
    /// </summary>
    public string fZ(string language, string message) {
      string result=message;
      if(language.Equals(kJJ.P)) {
        var translated=messages.a(message);
        if(translated!=null) result=translated;
      }
      return result;
    }
    
    /// <summary>
    /// Hides HJ's q and builds the error through kJJ.T, with U as the message source. message
    /// should be a key from the table, and args are passed along for its {0} and {1} placeholders.
    /// The kle is returned rather than thrown, so callers write throw kvB.q(...).
    /// </summary>
    public new static kle q(string name,string message,params object[] args) {
      kle error=kJJ.T(kvB.U,name,message,args);
      return error;
    }
  }
}
