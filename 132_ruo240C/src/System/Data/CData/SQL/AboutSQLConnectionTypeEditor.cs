/*
 * A property-grid editor that, when its button is clicked, opens a web page through the shell and
 * returns the fixed product string as the edited value. The SQL subclass only forwards to the
 * shared ShowAbout with a first argument of 0, and GetEditStyle decides whether the grid shows the
 * button.
 */
using System; using System.IO;
using System.ComponentModel; using System.ComponentModel.Design;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Data.CData.SQL;
using ruo240C;
namespace System.Data.CData.SQL {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSQLConnectionTypeEditor : AboutTypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      object val = ShowAbout(0, context, provider, value);
      return val;
    }
  }
}
namespace ruo240C {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutTypeEditor : UITypeEditor {
    public object ShowAbout(int indefinidos, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int daysLeft = 0;
      string snSecret = null;
      try 
      {
        // Exceptions are swallowed, so snSecret can stay null and daysLeft can stay 0, and the
        // page is opened anyway.
        snSecret = t.X(indefinidos, (Type)null, ref daysLeft, ref snSecret, false);
      }
      catch (System.Exception) { }
      // Turns the count into one letter: 0 gives 'A' and 3 gives 'D'.
      char licType = (char)((int)'A' + daysLeft);
      string url =  "http://www.vendor.example/about/?prod=RUN24A"; 
      url += "&code=" + licType + "&bld=9175&nodeid=" + N.e() + "&sno=" + snSecret;
      System.Diagnostics.Process.Start(url);
      return "CData ADO.NET Provider for SQL Server 2024 [Build 9175]"; 
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // The modal button appears only while an actual instance is being edited; otherwise the base
      // style, which shows no button, applies.
      if (context != null && context.Instance != null) return UITypeEditorEditStyle.Modal; 
      return base.GetEditStyle(context);
    }
  }
}
