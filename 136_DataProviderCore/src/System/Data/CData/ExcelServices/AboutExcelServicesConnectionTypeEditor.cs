using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace System.Data.CData.ExcelServices
{
  /// <summary>
  /// Implements a custom editor to facilitate link buttons that jump to the About website.
  /// </summary>
  [ComVisible(false)]
  public class AboutExcelServicesConnectionTypeEditor : DataProviderCore.AboutTypeEditorBase
  {
    /// <summary>
    /// Edits the value of the specified object using the specified service provider and context.
    /// </summary>
    /// <param name="context">
    /// An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that 
    /// represents the context information.
    /// </param>
    /// <param name="provider">
    /// An <see cref="T:System.IServiceProvider"/> that represents the service 
    /// provider.
    /// </param>
    /// <param name="value">
    /// The object to edit.
    /// </param>
    /// <returns>
    /// The new value of the object.
    /// </returns>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Licence id 0 is passed instead of the connection's id 14, so the page reflects that
        // licence.
        return this.OpenAboutPage(0, context, provider, value);
    }
  }
}
