using System;
using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// Operation that uploads a document to a library; the content source is tried in order: upload
  /// stream, then filecontent, then local file.
  /// </summary>
  class QNI : RSBOperation {
    /// <summary>
    /// Exec method accepts:
    /// The library, and the local file, the file content or an upload stream for the document.
    /// </summary>
    public void Exec(RSBContext context) {
      //Declare an instance of the method class.
      jvc uploader = new jvc((Object)this);
      //Provide access to internal functions.
      Qjl.Y(context, uploader);
      
      //Declare processing aids.
      String fileName, fileContent;
      Object uploadStream;
      QNp target;
      RSBFileService fileService;
      NxO relStream;
      QNp listTarget;
      Nmy<string, string> attributes;
      jNQ enumerator;
      string attrName;
      //Verify the invocation platform.
      bool flag = KK.F();
      if(flag){
        KK.CU(context, (string[])null);
        uploader.qo("UsePlatformHTTPClient=true");
      }
      //Verify that the required input parameter is provided.
      Qjl.k("library", context);
      //Retrieve the optional parameters.
      fileName = context.GetInput("file");
      fileContent = context.GetInput("filecontent");
      uploadStream = context.GetObject("FileUploadStream");
      target = Qjl.S(context.GetInput("siteurl"), context.GetInput("library"), context.GetInput("name"));
      // With no target name given, the name is taken from the local file name through the file
      // service.
      flag = KK.aG(target.J);
      if (flag) {
        fileService = KK.Bs(context);
        try {
          target.J = fileService.GetFileName(fileName);
        }
        catch (System.IO.IOException e) {
          throw new ye(e);
        }
      }
      try {
        //Update the method.
        uploader.D(target.V);
        uploader.RR(target.S);
        flag = uploadStream is NxO;
        if (flag) {
          uploader.Xn((NxO)uploadStream);
        }
        else {
          flag = !KK.aG(fileContent);
          if (flag) {
            // The filecontent text is converted by KK.Ck into a stream before upload.
            relStream = new jNv(KK.Ck(fileContent));
            uploader.Xn(relStream);
          }
          else {
            uploader.v(fileName);
          }
        }
        uploader.Xp(true);
        uploader.o(target.J); //- Provide the file name.
        Qjl.L(context, uploader);
        try {
          // The list item is looked up by the name input, or by the uploaded file's name when that
          // input is empty.
          listTarget = Qjl.S(context.GetInput("siteurl"), KK.aG(context.GetInput("list")) ? context.GetInput("library") : context.GetInput("list"), KK.aG(context.GetInput("name")) ? target.J : context.GetInput("name"));
          uploader.RR(listTarget.S);
          uploader.Tg();
          attributes = uploader.RC(listTarget.J);
          // The output row is emptied so that it holds only the item attributes and Success.
          context.GetOutputItem().GetKeyIndex().Clear();
          context.GetOutputItem().ClearAttrs("*");
          enumerator = attributes.E();
          while (enumerator.sh()) {
            attrName = (String)enumerator.sq();
            context.SetOutput(attrName, attributes.b(attrName));
          }
        }
        catch (Exception e) {
          Qjl.X(context, uploader, e);
        }
        Qjl.L(context, uploader);
        context.SetOutput("Success","true");
        //Data is ready to send to output. Pushes to the client as a result row.
        context.PushItem();
      }
      catch (Exception e) {
        Qjl.X(context, uploader, e);
        Qjl.T(context, e);
      }
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }
  }
}
