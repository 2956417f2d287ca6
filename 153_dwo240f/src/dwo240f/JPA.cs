using System;
using System.Text;
using MelmeTro;

namespace dwo240f {
  #region JPA
  internal class JPA : RSBOperation {
    #region Operation Info

    /// <summary>
    /// Returns information about this operation.
    /// 
    /// <rsb:info desc='Creates a text file, and optionally writes to it.'>
    ///   <ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>
    ///   <input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>
    ///   <input name=file desc='The name of the file to be created.' required=true/>
    ///   <input name=data desc='The data to be written in the file.' default=''/>
    ///   <input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>
    ///   <input name=encoding desc='The encoding of the file.' default='UTF-8' />
    ///   <output name=file desc='The full path of the file created.'/>
    ///   <output name=cdate desc='The creation date of the file.'/>
    /// </rsb:info>
    /// </summary>
    /// <returns>The operation information.</returns>
    public String Info() {
      return "<rsb:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></rsb:info>";
    }

    #endregion

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <param name="context">
    /// The context for the operation and the connection in which this is executing in.
    /// </param>
    public void Exec(RSBContext context) {
      String ft;

      try {
        ft = JPO.j(context.MapPath(context.GetInput("file")), "utf-8");
      }
      catch (Exception e) { 
        throw new RSBException("file:create", JPO.j(e)); 
      }

      RSBFileService fs = (Jgs)context.GetService("file.service");

      String fn;
      try { 	
        fn = fs.GetFileName(ft);
      }
      catch (System.IO.IOException e) {
        throw new RSBException("file:create", JPO.j(e));
      }

      force = RSBUtils.GetAsBool(context.GetInput("force"));

      // Rejects paths with no file-name part, such as a trailing separator or ".".
      if (fn == null || fn.Equals("") || fn.Equals(".")) {
        JPO.n("The file name specified \"" + fn + "\" is not a valid file name.");
      }

      String dt = context.GetInput("data") ?? "";
      String md = context.GetInput("mode");
      // Falls back to the declared UTF-8 default if no encoding input is supplied.
      String enc = (context.GetInput("encoding") ?? "UTF-8").ToUpper();

      if (md == null)
        md = "truncate";
      bool trunc = false;

      if (md.Equals("truncate"))
        trunc = true;

      // Any mode other than "append" writes without "+"; only "truncate" also sets trunc, so an
      // empty or unknown mode neither appends nor truncates.
      bool append = md.Equals("append") ? true : false;

      // The mode string builds up as "w", "w+", "wf" or "w+f" for the file service.
      String m = "w";
      if (append)
        m = m + "+";
      if (force)
        m = m + "f";

      try {
        // GetBytes does not accept null, so an omitted data input is an empty string here.
        byte[] bytes = System.Text.Encoding.GetEncoding(enc).GetBytes(dt);
        JDW s = (JDW)(System.IO.Stream)fs.OpenWrite(ft, m, trunc);
        s.kZ(bytes);
        s.Ts();
      }
      catch (System.IO.IOException ioe){ 
        String ex = JPO.j(ioe);
        JPO.n("Unable to write data to \"" + ft + "\". Error: " + ex + ".");
      }

      context.SetOutput("file", ft);
      context.SetOutput("cdate", JPO.i());
      context.PushItem("File creation.", "File \"" + ft + "\" was created on " + JPO.i() + ".");
    }

    private bool force = false;
  }
  #endregion
}
