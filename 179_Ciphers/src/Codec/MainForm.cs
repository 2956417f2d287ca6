/*
 * Hosts a tabbed Windows Forms window whose layout depends on an integer mode passed to the
 * constructor. The constructor builds a HashTransform.SettingsForm helper and lets the designer
 * code create the controls. It then links the helper to a CertificateStore built with this form as
 * both arguments. For any mode other than 1, the helper is flagged busy and tabs are removed from
 * mainTabs, with more removed in mode 3. UpdateTabState then runs once, and FormatValue is a
 * static date helper that uses one shared culture value.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using System.Web;
using MelmeTro;
using MelmeTro.core;
using EvdeFen.AppServer;
using System.Security.Principal;
using Microsoft.Win32;
using EvdeFen.AppServer.Webserver;
using System.ComponentModel;
using MelmeTro.core.schema;
using System.Windows.Forms;
using EvdeFen.AppServer.Admin;

namespace Codec {
  partial class MainForm : Form, IBatchWriter {
    /// <summary>
    /// Shared by every instance because it is static; FormatValue passes it with the input string
    /// when producing the DateTime.
    /// </summary>
    static IFormatProvider formatProvider;      //culture

    ButtonBinding actionBinding=null;
    UserImpersonator controls=null;
    ArrayList itemList;
    ArrayList removedItems;

    /// <summary>
    /// Gets a DateTime from s through the FormatHelper call using the shared formatProvider, then
    /// passes that value by reference to FormatShortDate and returns the string it produces.
    /// </summary>
    static string FormatValue(string s) {
      DateTime dateTime = PathHelper.FormatHelper.Ⴀ(s, CollectionVisitor.DecodeString(1539191551, 14, 8, 'ë'), formatProvider, 387, 427);
      return ChunkDecoder2.FormatShortDate(ref dateTime, '\u009D', 197);
    }

    #region Windows Form Designer generated code
    private System.Windows.Forms.Button saveButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button applyButton;
    private System.Windows.Forms.TabControl mainTabs;
    private System.Windows.Forms.TabPage generalTab;
    private System.Windows.Forms.TabPage advancedTab;
    private System.Windows.Forms.TabPage detailTab;
    private System.Windows.Forms.TabPage logTab;
    private System.Windows.Forms.TabPage summaryTab;
    private System.Windows.Forms.GroupBox connectionGroup;
    private System.Windows.Forms.ComboBox profileCombo;
    private System.Windows.Forms.ColumnHeader nameColumn;
    private System.Windows.Forms.ColumnHeader hostColumn;
    private System.Windows.Forms.ColumnHeader nameColumn2;
    private System.Windows.Forms.ColumnHeader dateColumn;
    private System.Windows.Forms.GroupBox resultsGroup;
    private System.Windows.Forms.ListView certificateList;
    private System.Windows.Forms.ColumnHeader dateColumn2;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.GroupBox optionsGroup;
    private System.Windows.Forms.GroupBox timeoutGroup;
    private System.Windows.Forms.TextBox linkBox;
    private System.Windows.Forms.Button deleteButton;
    private System.Windows.Forms.GroupBox retryGroup;
    private System.Windows.Forms.GroupBox loginGroup;
    private System.Windows.Forms.Button browseButton;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.Button testButton;
    private System.Windows.Forms.Label passwordLabel;
    private System.Windows.Forms.GroupBox proxyGroup;
    private System.Windows.Forms.Label pathLabel;
    private System.Windows.Forms.Button convertButton;
    private System.Windows.Forms.TextBox descriptionBox;
    private System.Windows.Forms.Button openButton;
    private System.Windows.Forms.Button importButton;
    private System.Windows.Forms.TextBox dateBox;
    private System.Windows.Forms.Button exportButton;
    private System.Windows.Forms.GroupBox optionsGroup2;
    private System.Windows.Forms.TextBox contentBox;
    private System.Windows.Forms.Button browseButton2;
    private System.Windows.Forms.TextBox fileNameBox;

    /// <summary>
    /// Companion object holding the busy flag, the Owner link and some of the tabs and buttons that
    /// the constructor and ApplyDefaults act on.
    /// </summary>
    private HashTransform.SettingsForm converter;
    /// <summary>
    /// The parameterless form uses mode 1, which leaves the helper not busy and keeps every tab in
    /// place.
    /// </summary>
    public MainForm() : this(1) {}
    
    public MainForm(int appserverType) {

      converter = new HashTransform.SettingsForm();

      // Owner and controls stay null until after InitializeComponent, and the constructor leaves
      // actionBinding null.
      actionBinding = null;
      converter.Owner = null;
      controls = null;

      itemList = new ArrayList();
      removedItems = new ArrayList();

      // Busy is cleared first and then set for any mode other than 1, so mode 2 and mode 3 both
      // take the tab-removal branch below.
      converter.IsBusy = false;
      if (appserverType != 1)
        converter.IsBusy = true;

      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Runs after InitializeComponent, so the controls created by the designer code already exist
      // when the store is built.
      converter.Owner = new CertificateStore(this, this);

      controls = new UserImpersonator();
      if (converter.IsBusy) {
        ControlHelper.Ⴓ(this, AssemblyLoader.DecodeString(127055065, 5, null), 808, 856);
        ControlHelper.Ⴓ(this, MelmeTro.core.ConfigSetting.Ⴅ(0, 233230406, typeof(ConfigTab)), 310, 345);

        // Every busy mode removes the summary tab and the helper's advanced tab; mode 3 also
        // removes four more pages below.
        ResourceLabelF.ႷႰ(this.mainTabs, 'ʣ', 671).Remove(this.summaryTab);
        ResourceLabelF.ႷႰ(this.mainTabs, 'ͧ', 859).Remove(converter.AdvancedTab);
        if (appserverType == 3) {
          ResourceLabelF.ႷႰ(this.mainTabs, 'º', 134).Remove(this.detailTab);
          ResourceLabelF.ႷႰ(this.mainTabs, 'Ɋ', 630).Remove(this.logTab);
          ResourceLabelF.ႷႰ(this.mainTabs, 'ȡ', 541).Remove(converter.GeneralTab);
          ResourceLabelF.ႷႰ(this.mainTabs, '\u008E', 178).Remove(this.advancedTab);
        }
        // generalTab is never removed in this branch, so selecting it works for both mode 2 and
        // mode 3.
        this.mainTabs.SelectedTab = this.generalTab;
      } else {
        // Mode 1 keeps every tab and opens on advancedTab instead.
        this.mainTabs.SelectedTab = this.advancedTab;
      }

      // Called with a null sender and null arguments, as an event handler would be, so control
      // state matches the chosen tab before the form is shown.
      UpdateTabState(null, null);
    }

    /// <summary>
    /// Passes the helper's SaveButton with true to SetVisible.
    /// </summary>
    public void ApplyDefaults() {
      ServiceStatusMonitor.SetVisible(converter.SaveButton, true, '\u0017', 94);
    }
    #endregion

  }

}
