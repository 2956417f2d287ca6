/*
 * Creates one directory on the file service from the request's path value, then hands the path, a
 * timestamp and a summary back to the request. Execute gets the service and the path, turns the
 * force flag into the mode string "f", and calls TC with both. Only after TC returns does it pass
 * path, cdate and the summary text to ee and er, using the same names the Describe metadata lists.
 */
using System;
namespace App.Session
{
	internal class MakeDirOperation: IPrimaryConnector
	{
            public string Describe()
            {
                string _metadata = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
                return _metadata;
            }

            public void Execute(CommandContext request)
            {
                FileService myService = (ServiceCastTarget)request.Hl("file.service");
                string fname;
                try
                {
                    // Any failure while converting the path value is rewrapped as a
                    // ConnectorException tagged file:MakeDir, so callers see a single error type
                    // from this step.
                    fname = OperationHelpers.S(request.HI(request.HJ("path")), "utf-8");
                }
                catch (System.Exception ex)
                {
                    throw new ConnectorException("file:MakeDir", OperationHelpers.N(ex));
                }
                // The mode starts empty and gains "f" only when force is true, so with force false
                // TC receives an empty mode string.
                string fmode = "";
                bool force = ParseUtil.j(request.HJ("force"));
                if (force)
                {
                    fmode += "f";
                }

                // Both null and the empty string count as an invalid path here; a path made only
                // of spaces does not match either test.
                if (fname == null || fname.Equals(""))
                {
                    OperationHelpers.i("Directory could not be created because invalid path was specified.");
                }

                try
                {
                    myService.TC(fname, fmode);
                }
                catch (System.IO.IOException ex)
                {
                    // Only IOException is caught; its text from N is folded into the message given
                    // to i, with the path in quotes.
                    string message = OperationHelpers.N(ex);
                    OperationHelpers.i("Unable to create directory to \"" + fname + "\". Error: " + message + ".");
                }
                request.ee("path", fname);
                // v is called separately for cdate and for the summary line, so the two timestamps
                // come from two different calls.
                request.ee("cdate", OperationHelpers.v());
                request.er("Directory creation.", "Directory \"" + fname + "\" was created on " + OperationHelpers.v() + ".");
            } 
	}
}
