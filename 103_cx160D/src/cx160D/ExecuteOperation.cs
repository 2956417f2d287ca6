/*
 * Routes the "operationName" input to one of six handler types. Each handler runs through f.uQ
 * with the requestProps that Initialize built from the row and the connection settings.
 */
using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class ExecuteOperation : GraphOperationBase, cr
    {
        public void vs(Fia f)
        {
            Initialize(f);
            string operation = f.se("operationName");
            // When no name matches, none of the branches runs and vs returns without making a
            // call.
            if (FKy.Yb(operation, "sendmail"))
                f.uQ(new FbT(), requestProps);

            else if (FKy.Yb(operation, "forwardmail"))
                f.uQ(new FbK(), requestProps);

            else if (FKy.Yb(operation, "movemail"))
                f.uQ(new Fbu(), requestProps);

            else if (FKy.Yb(operation, "refreshtoken"))
                f.uQ(new Fbc(), requestProps);

            else if (FKy.Yb(operation, "GetOAuthAccessToken"))
                f.uQ(new FbH(), requestProps);

            else if (FKy.Yb(operation, "GetOAuthAuthorizationURL"))
                f.uQ(new FbG(), requestProps);
        }

        /// <summary>
        /// The descriptor returned here is an empty string.
        /// </summary>
        public string iY()
        {
            string s = "";

            return s;
        }
    }
}
