/*
 * Creates a file from request inputs: mm resolves the path, rejects an empty or "." name, encodes
 * the data text, opens the target through the file service with a mode string built from the
 * append and force settings, writes the bytes and records file and cdate outputs.
 */
using System;
using System.Text;


using dzo150g;


namespace dzo150g {
// Creates a text file, and optionally writes to it.
internal class EaF : TB {

  public string rr () {
    return ("<rsb:info desc='Creates a text file, and optionally writes to it.'>"+
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"+
"<input name=force desc='If force is set to true, the operation will create "+
"missing directories.' values='true,false' def='true'/>"+
"<input name=file desc='The name of the file to be created.' required=true/>"+
"<input name=data desc='The data to be written in the file.' default=''/>"+
"<input name=mode desc='The mode of writing - append or truncate.' values='truncate,append' "+
"default='truncate'/>"+
"<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"+
"<output name=file desc='The full path of the file created.'/>"+
"<output name=cdate desc='The creation date of the file.'/>"+
"</rsb:info>");
  }

  public void mm (EKW request) {


    string file;

    // resolving the file path
    try {
      file = Eav.t (request.HZ(request.HQ("file")), "utf-8");
    } catch (System.Exception ex) {
      throw new Ein("file:create", Eav.s (ex));
    }

    EFg sfs = (EFy) request.Va("file.service");

    string name;
    // extracting the file name
    try {
      // The result of sfs.Hr is used only for the name check below.
      name = sfs.Hr(file);
    } catch (System.IO.IOException ex) {
      throw new Ein("file:create", Eav.s (ex));
    }


    // setting: force
    this.force = EWL.l (request.HQ("force"));

    if (name == null || name.Equals("") || name.Equals("."))
      Eav.W ("The file name specified \"" + name + "\" is not a valid file name.");

    // setting: data
    string data = request.HQ("data") ?? "";

    // setting: mode
    string mode = request.HQ("mode");
    // Encoding names are upper-cased before lookup; Encoding.GetEncoding matches names
    // case-insensitively and throws ArgumentException, not IOException, for an unknown name.
    string encoding = (request.HQ("encoding") ?? "UTF-8").ToUpper();


    if (mode==null)
      mode = "truncate";

    bool truncate = false;
    // Any mode other than "truncate" or "append", such as "overwrite", leaves both flags false:
    // the open mode stays "w" and truncate is passed as false.
    if (mode.Equals("truncate"))
      truncate = true;

    bool append = (mode.Equals("append") ? true : false);


    // creating the file
    string openMode = "w";
    // Examples: append with force gives "w+f"; truncate without force gives "w".
    if (append) {
      openMode = openMode + "+";
    }
    if (this.force) {
     openMode = openMode + "f";
    }

    byte[] bytes;
    EKB output;
    try {
      // encoding the data
      bytes = Encoding.GetEncoding(encoding).GetBytes(data);;

      // The truncate flag travels separately from the mode string, so "w" alone does not decide
      // truncation.
      output = (EKB) sfs.jN(file, openMode, truncate);
      output.HT(bytes);
      output.Hr();
    } catch (System.IO.IOException ex) {
      string error = Eav.s (ex);
      // Eav.W throws, so the outputs below are recorded only after a successful write.
      Eav.W ("Unable to write data to \"" + file + "\". Error: " + error + ".");
    }
    request.bf ("file", file);
    // cdate is the time of this call from Eav.o, not a value read from the file.
    request.bf ("cdate", Eav.o ());
    request.bS("File creation.", "File \"" + file + "\" was created on " + Eav.o () + ".");
  }

  private bool force = false;

}

}
