/*
 * Renames or moves a Box file or folder. Exec builds a JSON body that holds only the given newName
 * and newParentId, validates ItemType and ItemId, and sends the body to the item's endpoint. It
 * parses the response with a Wu that has this instance registered as its WW callback. gY reduces
 * the parsed row to Success, Id and ParentId outputs.
 */
namespace dwo240f
{
  internal class JhL : MelmeTro.RSBOperation, WW
  {
    private OD body = new OD();
    public static string[] M;
    public static string[] q;

    static JhL()
    {
      JhL.M = new string[2]
      {
        "/json/message",
        "/json/context_info/errors/*/message"
      };
      JhL.q = new string[1]
      {
        "/json/status"
      };
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem requestItem = context.CreateItem();
      LA.bP(context.GetInputItem(), requestItem, false);
      LA.oa(requestItem, JhL.M, JhL.q);
      Wu wu = new Wu(context);
      wu.ux((WW) this);
      string itemType = requestItem.GetAttr("ItemType");
      string itemId = requestItem.GetAttr("ItemId");
      string newName = requestItem.GetAttr("newName");
      string newParentId = requestItem.GetAttr("newParentId");
      if (!LA.Gh(newName))
        this.body.c("/json/name", LA.Ga(newName));
      if (!LA.Gh(newParentId))
        this.body.c("/json/parent/id", LA.Ga(newParentId));
      // ItemType is checked against files and folders with LA.oE. It is lowercased for the URL, so
      // Files gives a files/{ItemId} path.
      if (LA.Gh(itemType) || !LA.oE(new string[2]
      {
        "files",
        "folders"
      }, itemType, true))
        throw JXY.c("500", "ItemType is required and the allowed values are Files and Folders", new object[0]);
      if (LA.Gh(itemId))
        throw JXY.c("500", "Column {0} is required", new object[1] { "ItemId" });
      string url = "https://api.box.com/2.0/" + itemType.ToLower() + "/" + itemId;
      VJ vj = new VJ(requestItem, IO.cQ(context));
      vj.Q("Bearer " + requestItem.GetAttr("accesstoken"));
      vj.jQ(url);
      vj.H("*/*");
      JZ jz = new JZ();
      Ju ju = new Ju(vj);
      ju.S((Jg) jz);
      ju.c(this.body.ToString());
      try
      {
        ju.Q();
      }
      finally
      {
        ju.v();
      }
      // gY is the WW callback registered with wu.ux; Exec itself pushes no row.
      wu.gP(jz.j(), "/json");
    }

    public void gY(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem rsbItem = context.GetOutputItem();
      string parentId = rsbItem.GetAttr("parent_id");
      string id = rsbItem.GetAttr("id");
      // Attributes are cleared only after id and parent_id are read, so the row carries just the
      // three named outputs.
      rsbItem.ClearAttrs("*");
      context.SetOutput("Success", "true");
      context.SetOutput("Id", id);
      context.SetOutput("ParentId", parentId);
      context.PushItem();
    }

    public void gX(gEA<MelmeTro.RSBItem> items)
    {
    }
  }
}
