using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

namespace Ciphers {
	internal partial class MainForm : System.Windows.Forms.Form, IEntryWriter {
		private static System.IFormatProvider formatProvider = CultureInfo.InvariantCulture;
		private CertificateStore2 controller;
		private UserImpersonator model;
		private ArrayList pendingItems;
		private bool isBusy;

     private System.Windows.Forms.Button addButton;
     private System.Windows.Forms.Button removeButton;
     private System.Windows.Forms.Button applyButton2;
     private System.Windows.Forms.Button browseButton;
     private System.Windows.Forms.Button enableButton;
     private System.Windows.Forms.TabPage generalTab;
     private System.Windows.Forms.TabPage itemsTab;
     private System.Windows.Forms.TabPage logTab2;
     private System.Windows.Forms.TabPage detailsTab;
     private System.Windows.Forms.TabPage logTab;
     private System.Windows.Forms.GroupBox itemsGroup;
     private System.Windows.Forms.ListView certificateListView;
     private System.Windows.Forms.ColumnHeader nameColumn;
     private System.Windows.Forms.ColumnHeader sourceTypeColumn;
     private System.Windows.Forms.GroupBox targetGroup;
     private System.Windows.Forms.ComboBox sourceCombo;
     private System.Windows.Forms.GroupBox resultGroup;
     private System.Windows.Forms.ListView keyListView;
     private System.Windows.Forms.ColumnHeader resultNameColumn;
     private System.Windows.Forms.ColumnHeader resultValueColumn;
     private System.Windows.Forms.GroupBox connectionGroup;
     private System.Windows.Forms.GroupBox credentialsGroup;
     private System.Windows.Forms.GroupBox proxyGroup;
     private System.Windows.Forms.TextBox hostTextBox;
     private System.Windows.Forms.TextBox filterBox;
     private System.Windows.Forms.Button applyButton;
     private System.Windows.Forms.TextBox contentBox;
     private System.Windows.Forms.GroupBox filesGroup;
     private System.Windows.Forms.Button browseButton3;
     private System.Windows.Forms.OpenFileDialog openDialog;
     private System.Windows.Forms.Label fileLabel;
     private System.Windows.Forms.Button clearButton;
     private System.Windows.Forms.Label pathLabel;
     private System.Windows.Forms.TextBox passwordTextBox;
     private System.Windows.Forms.GroupBox timeoutGroup;
     private System.Windows.Forms.TextBox notesBox;
     private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Button browseButton2;
     private System.Windows.Forms.GroupBox optionsGroup;
     private System.Windows.Forms.TextBox commentTextBox;

		private MelmeTro.core.j2cs.JavaVectorEnumeration.ConfigurationControls enumerationState;
        #region services

		/// <summary>
		/// Parses the value as a timestamp with the invariant culture and returns it reformatted; a
		/// non-string result becomes null.
		/// </summary>
		private static string ResolveSetting(string value){
			DateTime date = CertificateHelper.ParseTimestamp<System.IFormatProvider, string, string>(value, CertificateSlot.ResolveString(6L, 1, 417222716), formatProvider, 318, 350);
			object result = DateFormatter.FormatDate(ref date, 'ʫ', 665);
			return result as string;
		}

		/// <summary>
		/// Launch mode 1 is the plain, non-busy start.
		/// </summary>
		public MainForm():this(1){}
		public MainForm(int wincon){
			enumerationState = new MelmeTro.core.j2cs.JavaVectorEnumeration.ConfigurationControls();
			enumerationState.options = null;
			controller = null;
			model = null;
			enumerationState.items = new ArrayList();
			pendingItems = new ArrayList();
			isBusy = false;

			// Any launch mode other than 1 counts as busy, so the default constructor always gets
			// the full tab set with the items tab selected.
			isBusy = wincon != 1;

			// The tab fields used below are read after this call, so the removals and selection
			// must come after it.
			InitializeComponent();

			// The form is passed twice, so the controller uses this window for both of its
			// constructor roles.
			controller = new CertificateStore2(this, this);
			model = new UserImpersonator();

			// Busy launches drop the general and advanced tabs held in enumerationState; mode 3
			// also drops the details, both log and items tabs.
			if (isBusy) {
				BindingSet.SetControlName<string, Control>(this, StringResolver.DecodeString(null, 6, null, 985243553), 465, 'ƫ');
				ControlBinder.ApplyControlText<string, Control>(this, Program.DecryptString(620692999, typeof(FeedRecord), 0, null), 'Ł', 330);
				PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 385, 444).Remove(enumerationState.generalTab);
				PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 375, 330).Remove(enumerationState.advancedTab);

				if(wincon==3){
					PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 47, 18).Remove(detailsTab);
					PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 34, 31).Remove(logTab);
					PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 508, 449).Remove(logTab2);
					PayloadProcessor.GetTabPages<TabControl>(enumerationState.tabs, 819, 782).Remove(itemsTab);
				}

				// The field generalTab is not one of the tabs removed above, so it can still be
				// selected here.
				enumerationState.tabs.SelectedTab = generalTab;
			} else {
				enumerationState.tabs.SelectedTab = itemsTab;
			}

			// Lists are filled once at start by reusing the refresh handler; null sender and args
			// mean the handler must not depend on them.
			OnRefreshClick(null, null);
		}

		/// <summary>
		/// Only makes the button visible; it does not change any other state.
		/// </summary>
		public void EnableTestButton(){
			SerializedEntry.SetControlVisible<Control>(enableButton, true, 'Ƣ', 'Ƥ');
		}
        #endregion
    }
}
