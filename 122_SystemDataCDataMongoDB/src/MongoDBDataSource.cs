/*
 * Makes the ASP.NET SqlDataSource control get its connections and commands from
 * MongoDBProviderFactory.Instance instead of a provider looked up by name.
 */
using System.ComponentModel;
using System.Data.Common;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Data.CData.MongoDB {
  [ToolboxData("<{0}:MongoDBDataSource runat=server></{0}:MongoDBDataSource>")]
  [DefaultProperty("Text")]
  public class MongoDBDataSource : System.Web.UI.WebControls.SqlDataSource {
  protected override DbProviderFactory GetDbProviderFactory() {
    return MongoDBProviderFactory.Instance;
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public override string ProviderName {
    get {
      return "System.Data.CData.MongoDB";
    }
    // Any assignment throws, so markup or code that sets ProviderName fails at runtime; the
    // getter's fixed name is the only value.
    set {
      throw new System.InvalidOperationException("Cannot set ProviderName property");
    }
  }
  }
}
