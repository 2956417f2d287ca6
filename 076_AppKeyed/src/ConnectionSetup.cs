/*
 * Copies connection-string values into the request property set that every operation uses.
 * ConnectorUtils.W applies the defaults first. Username, Password and HostURL are then each
 * checked with StringSplitter.lt, and when that check is true an exception naming the parameter is
 * thrown. A TestFile value is copied last, but only when one is present.
 */
namespace App.Keyed
{
    /// <summary>
    /// Runs through OperationBase.Initialize, so these checks come before any operation builds a
    /// URL or sends a request.
    /// </summary>
    internal class ConnectionSetup
    {
        // sets up the connection internals to use basic authentication

        public static void ApplyConnectionProperties(
            RequestContext connection, FilterItem properties, ConnectionInfo props)
        {
            // Default connection settings
            ConnectorUtils.W(properties, (ConnectionSettings)props);

            // set up the user name
            if (!StringSplitter.lt(props.yi("Username")))
                properties.Pf("Username", props.yi("Username"));
            else
                throw ErrorMessages.CreateException("500",
                    "Parameter {0} is required in the connection string.",
                    "Username");


            // set up the password
            if (!StringSplitter.lt(props.yi("Password")))
                properties.Pf("Password", props.yi("Password"));
            else
                throw ErrorMessages.CreateException("500",
                    "Parameter {0} is required in the connection string.",
                    "Password");

            // set up the server URL
            string url = props.yi("HostURL");
            // The checks run in the order Username, Password, HostURL, so when several are absent
            // only the first one is reported.
            if (!StringSplitter.lt(url))
                properties.Pf("HostURL", url);
            else
                throw ErrorMessages.CreateException("500",
                    "Parameter {0} is required in the connection string.",
                    "HostURL");

            // Test file parameter support
            string testFile = props.yi("TestFile");
            // TestFile is optional: when it fails the check, nothing is set and no error is
            // raised. Its value is stored under the internal key __httptestfile rather than under
            // its own name.
            if (!StringSplitter.lt(testFile))
                properties.Pf("__httptestfile", props.yi("TestFile"));
        }

    }
}
