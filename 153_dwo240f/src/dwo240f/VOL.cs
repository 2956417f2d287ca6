/*
 * Fetches one list item by its ID and outputs its fields as a single pushed item. Exec configures
 * a VqT helper with the list, an IncludedFields setting, a query on the ID field and an optional
 * subfolder. It then runs l() and walks the rows and their columns, writing each name and value as
 * an output. A VqD in either phase is reported through VqM and swallowed; an RSBException is
 * reported and rethrown.
 */
namespace dwo240f
{
  using System;

  using MelmeTro;

  class VOL : RSBOperation, VWu
  {
    protected internal RSBContext context;
    private VqT operationImpl;

    public void Exec(RSBContext context)
    {
      this.context = context;

      // Get a new operation implementation
      operationImpl = new VqT(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ss("UsePlatformHTTPClient=true");
      }
      VqM.S("list", context);
      VqM.S("itemid", context);

      // Issue Remote Command
      try
      {
        operationImpl.p(context.GetInput("list"));
      }
      catch (VqD e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }

      String fs = LA.LU(context.GetInput("fields"), "");
      // An input of * sends an empty IncludedFields. Any other value, including empty, is followed
      // by the fixed metadata list. Example: fields=Title gives
      // IncludedFields=Title,Author,Modified,...
      if (fs.Equals("*"))
      {
        operationImpl.ss("IncludedFields=");
      }
      else
      {
        // Add all field metadata to support .NET drivers
        operationImpl.ss("IncludedFields=" + fs + ",Author,Modified,EncodedAbsUrl,FileSizeDisplay,_CheckinComment,CheckedOutTitle,CheckoutUser,ContentType,_CheckinComment,_ModerationComments,_ModerationStatus,_SourceUrl,Author,BaseName,CheckedOutTitle,CheckedOutUserId,CheckoutUser,ContentType,ContentTypeId,Created,Created_x0020_By,Created_x0020_Date,DocIcon,Edit,Editor,EncodedAbsUrl,File_x0020_Size,File_x0020_Type,FileDirRef,FileLeafRef,FileRef,FileSizeDisplay,FSObjType,GUID,HTML_x0020_File_x0020_Type,ID,IsCheckedoutToLocal,Last_x0020_Modified,LinkCheckedOutTitle,LinkFilename,Modified,Modified_x0020_By,ServerUrl,TemplateUrl,Title,UniqueId,VirusStatus,xd_ProgID,xd_Signature");
      }
      // itemid goes through SecurityElement.Escape, so characters such as < or & are escaped
      // before they enter the query XML.
      operationImpl.sm("<Query><Where><Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">" + System.Security.SecurityElement.Escape(context.GetInput("itemid")) + "</Value></Eq></Where></Query>");

      if (!LA.Gh(context.GetInput("subfolder")))
      {
        operationImpl.ss("Subfolder=" + VqM.o("subfolder", context, "*"));
      }

      try
      {
        operationImpl.l();
        VqM.w(context, operationImpl);

        // Values from every row go into the single item pushed after the loops. When d() is zero,
        // nothing is pushed.
        if (operationImpl.d() > 0)
        {
          for (int i = 0; i < operationImpl.d(); i++)
          {
            for (int j = 0; j < operationImpl.R(i); j++)
            {
              // U(i, j) runs first for the current column; the name and value are then read with
              // the row index alone.
              operationImpl.U(i, j);
              String name = operationImpl.w(i);
              // Names that start with ows_ are passed to JqD.H with 4, the length of that prefix.
              if (name.StartsWith("ows_"))
              {
                name = JqD.H(name, 4);
              }
              context.SetOutput(name, operationImpl.U(i));
              if (name.ToLower().Equals("contenttype"))
              {
                // The flag is the text of a bool, so a ContentType of Folder, in any case, gives
                // "True" and anything else gives "False".
                context.SetOutput("isfolder", "" + operationImpl.U(i).ToLower().Equals("folder"));
              }
            }
          }
          // itemName is the empty field declared below; no code in this class assigns it.
          this.context.PushItem(itemName, (String) null);
        }
      }
      catch (VqD e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }
    }

    public String Info()
    {
      String info = "";
      return info;
    }

    public void fk(String p0)
    {
    }

    public void Lu(int p0, String p1)
    {
    }

    public void Jg(int p0, String p1, String p2, String p3)
    {
    }

    private String itemName = "";
  }

}
