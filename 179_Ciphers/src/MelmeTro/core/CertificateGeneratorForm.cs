/*
 * Shows a fixed-size dialog that collects certificate fields and, on Save, turns them into a
 * FeedSession through a CertificateStore2. The constructor builds and places every control, then
 * InitForm fills in the defaults. OnLoad attaches the Save click handler and OnClosed removes it.
 * The click handler runs Validate and then CreateParams. CreateParams feeds the validity count,
 * the key size, a comma-separated key=value subject string and the serial number into the store,
 * and keeps the store's cursor as the result. A caller reads that result through GetCertificate;
 * it is only set when CreateParams returns without throwing.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Ciphers;
using MelmeTro.core.j2cs;

namespace MelmeTro.core
{
	public class CertificateGeneratorForm
		: System.Windows.Forms.Form
	{
		/// <summary>
		/// Unit names are read once from the resource provider when the class is first used.
		/// CreateParams treats index 0 as days and any other selection as years, so the order of
		/// this array matters.
		/// </summary>
		private static string[] validityValues = new string[2]
		{
			com.melmetro.res.RP.GetString("DateFormatUnit_Day"),
			com.melmetro.res.RP.GetString("DateFormatUnit_Year")
		};
		/// <summary>
		/// Key sizes offered in the drop-down. CreateParams uses the selected string both as a
		/// suffix for a setting name and as the store location.
		/// </summary>
		private static string[] keyLengthValues = new string[4]
		{
			"512",
			"1024",
			"2048",
			"4096"
		};
		/// <summary>
		/// Builds every control and sets positions and tab order. InitForm is called last, so its
		/// defaults replace the designer values set here, such as the serial number 5.
		/// </summary>
		public CertificateGeneratorForm()
		{
			_f_componentmodel_i_container = new System.ComponentModel.Container();
			tbValidity = new System.Windows.Forms.NumericUpDown();
			lSubject = new System.Windows.Forms.Label();
			tbSubject = new System.Windows.Forms.TextBox();
			lSubject1 = new System.Windows.Forms.Label();
			tbSubject1 = new System.Windows.Forms.TextBox();
			lSeerialNumber = new System.Windows.Forms.Label();
			tbSerialNumber = new System.Windows.Forms.NumericUpDown();
			lSSLServerName = new System.Windows.Forms.Label();
			lValidityUnit = new System.Windows.Forms.Label();
			lKeySize = new System.Windows.Forms.Label();
			lIPs = new System.Windows.Forms.Label();
			tbIPs = new System.Windows.Forms.TextBox();
			tbCountry = new System.Windows.Forms.TextBox();
			lCountry = new System.Windows.Forms.Label();
			lOrg = new System.Windows.Forms.Label();
			tbOrgName = new System.Windows.Forms.TextBox();
			tbDepartment = new System.Windows.Forms.TextBox();
			lDepartment = new System.Windows.Forms.Label();
			lCN = new System.Windows.Forms.Label();
			tbCommonName = new System.Windows.Forms.TextBox();
			btnSave = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			cbKeySize = new System.Windows.Forms.ComboBox();
			cbValidityUnit = new System.Windows.Forms.ComboBox();
			splitLine = new MySplitLine();
			// Both tooltips are owned by the container, so Dispose releases them along with it.
			tbToolTip = new System.Windows.Forms.ToolTip(_f_componentmodel_i_container);
			toolTip2 = new System.Windows.Forms.ToolTip(_f_componentmodel_i_container);
			((System.ComponentModel.ISupportInitialize)(tbValidity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(tbSerialNumber)).BeginInit();
			// Layout is suspended while the controls are configured and resumed with
			// ResumeLayout(false) plus PerformLayout at the end, so positions are computed once.
			SuspendLayout();
			// 
			// tbValidity
			// 
			tbValidity.Location = new System.Drawing.Point(153, 90);
			// Validity can't go below 1. NumericUpDown's default Maximum of 100 still applies, so
			// the count in CreateParams tops out at 100 * 365 = 36500.
			tbValidity.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
			tbValidity.Name = "tbValidity";
			tbValidity.Size = new System.Drawing.Size(94, 20);
			tbValidity.TabIndex = 4;
			tbToolTip.SetToolTip(tbValidity, "CertificateGen_Validity_Tip");
			tbValidity.Value = new decimal(new int[4] { 5, 0, 0, 0 });
			// 
			// lSubject
			// 
			lSubject.AutoSize = true;
			lSubject.Location = new System.Drawing.Point(12, 15);
			lSubject.Name = "lSubject";
			lSubject.Size = new System.Drawing.Size(82, 13);
			lSubject.TabIndex = 0;
			lSubject.Text = "Certificate_Subject";
			// 
			// tbSubject
			// 
			tbSubject.Location = new System.Drawing.Point(153, 12);
			tbSubject.Name = "tbSubject";
			tbSubject.Size = new System.Drawing.Size(188, 20);
			tbSubject.TabIndex = 1;
			tbToolTip.SetToolTip(tbSubject, "CertificateGen_Subject_Tip");
			// 
			// lSubject1
			// 
			lSubject1.AutoSize = true;
			lSubject1.Location = new System.Drawing.Point(12, 41);
			lSubject1.Name = "lSubject1";
			lSubject1.Size = new System.Drawing.Size(69, 13);
			lSubject1.TabIndex = 0;
			lSubject1.Text = "Certificate_Nameone";
			// 
			// tbSubject1
			// 
			tbSubject1.Location = new System.Drawing.Point(153, 38);
			tbSubject1.Name = "tbSubject1";
			tbSubject1.Size = new System.Drawing.Size(188, 20);
			tbSubject1.TabIndex = 2;
			tbToolTip.SetToolTip(tbSubject1, "CertificateGen_Nameone_Tip");
			// 
			// lSeerialNumber
			// 
			lSeerialNumber.AutoSize = true;
			lSeerialNumber.Location = new System.Drawing.Point(12, 66);
			lSeerialNumber.Name = "lSeerialNumber";
			lSeerialNumber.Size = new System.Drawing.Size(76, 13);
			lSeerialNumber.TabIndex = 0;
			lSeerialNumber.Text = "Certificate_SerialNumber";
			// 
			// tbSerialNumber
			// 
			tbSerialNumber.Hexadecimal = true;
			// The value is displayed in hexadecimal, so a value of 255 shows as FF. The range of 1
			// to int.MaxValue lets CreateParams cast Value to int without overflow.
			tbSerialNumber.Location = new System.Drawing.Point(153, 64);
			tbSerialNumber.Maximum = new decimal(new int[4] { int.MaxValue, 0, 0, 0 });
			tbSerialNumber.Minimum = new decimal(new int[4] { 1, 0, 0, 0 });
			tbSerialNumber.Name = "tbSerialNumber";
			tbSerialNumber.Size = new System.Drawing.Size(94, 20);
			tbSerialNumber.TabIndex = 3;
			tbToolTip.SetToolTip(tbSerialNumber, "CertificateGen_SerialNumber_Tip");
			tbSerialNumber.Value = new decimal(new int[4] { 5, 0, 0, 0 });
			// 
			// lSSLServerName
			// 
			lSSLServerName.AutoSize = true;
			lSSLServerName.Location = new System.Drawing.Point(12, 92);
			lSSLServerName.Name = "lSSLServerName";
			lSSLServerName.Size = new System.Drawing.Size(116, 13);
			lSSLServerName.TabIndex = 0;
			lSSLServerName.Text = "Certificate_ValidTime";
			// 
			// lValidityUnit
			// 
			lValidityUnit.AutoSize = true;
			lValidityUnit.Location = new System.Drawing.Point(12, 119);
			lValidityUnit.Name = "lValidityUnit";
			lValidityUnit.Size = new System.Drawing.Size(51, 13);
			lValidityUnit.TabIndex = 0;
			lValidityUnit.Text = "Certificate_ValidityUnit";
			// 
			// lKeySize
			// 
			lKeySize.AutoSize = true;
			lKeySize.Location = new System.Drawing.Point(12, 146);
			lKeySize.Name = "lKeySize";
			lKeySize.Size = new System.Drawing.Size(101, 13);
			lKeySize.TabIndex = 0;
			lKeySize.Text = "Certificate_KeySize";
			// 
			// lIPs
			// 
			lIPs.AutoSize = true;
			lIPs.Location = new System.Drawing.Point(12, 303);
			lIPs.Name = "lIPs";
			lIPs.Size = new System.Drawing.Size(35, 13);
			lIPs.TabIndex = 12;
			lIPs.Text = "Certificate_IP";
			// 
			// tbIPs
			// 
			tbIPs.Location = new System.Drawing.Point(153, 300);
			tbIPs.Name = "tbIPs";
			tbIPs.Size = new System.Drawing.Size(188, 20);
			tbIPs.TabIndex = 11;
			tbToolTip.SetToolTip(tbIPs, "CertificateGen_IP_Tip");
			// 
			// tbCountry
			// 
			tbCountry.Location = new System.Drawing.Point(153, 222);
			tbCountry.Name = "tbCountry";
			tbCountry.Size = new System.Drawing.Size(188, 20);
			tbCountry.TabIndex = 8;
			tbToolTip.SetToolTip(tbCountry, "CertificateGen_Organization_Tip");
			// 
			// lCountry
			// 
			lCountry.AutoSize = true;
			lCountry.Location = new System.Drawing.Point(12, 225);
			lCountry.Name = "lCountry";
			lCountry.Size = new System.Drawing.Size(72, 13);
			lCountry.TabIndex = 15;
			lCountry.Text = "Certificate_Domain";
			// 
			// lOrg
			// 
			lOrg.AutoSize = true;
			lOrg.Location = new System.Drawing.Point(12, 251);
			lOrg.Name = "lOrg";
			lOrg.Size = new System.Drawing.Size(82, 13);
			lOrg.TabIndex = 14;
			lOrg.Text = "Certificate_City";
			// 
			// tbOrgName
			// 
			tbOrgName.Location = new System.Drawing.Point(153, 248);
			tbOrgName.Name = "tbOrgName";
			tbOrgName.Size = new System.Drawing.Size(188, 20);
			tbOrgName.TabIndex = 9;
			tbToolTip.SetToolTip(tbOrgName, "CertificateGen_City_Tip");
			// 
			// tbDepartment
			// 
			tbDepartment.Location = new System.Drawing.Point(153, 196);
			tbDepartment.Name = "tbDepartment";
			tbDepartment.Size = new System.Drawing.Size(188, 20);
			tbDepartment.TabIndex = 7;
			tbToolTip.SetToolTip(tbDepartment, "CertificateGen_Department_Tip");
			// 
			// lDepartment
			// 
			lDepartment.AutoSize = true;
			lDepartment.Location = new System.Drawing.Point(12, 199);
			lDepartment.Name = "lDepartment";
			lDepartment.Size = new System.Drawing.Size(99, 13);
			lDepartment.TabIndex = 16;
			lDepartment.Text = "Certificate_Province";
			// 
			// lCN
			// 
			lCN.AutoSize = true;
			lCN.Location = new System.Drawing.Point(12, 277);
			lCN.Name = "lCN";
			lCN.Size = new System.Drawing.Size(97, 13);
			lCN.TabIndex = 13;
			lCN.Text = "Certificate_DNS";
			// 
			// tbCommonName
			// 
			tbCommonName.Location = new System.Drawing.Point(153, 274);
			// Limited to two characters, which fits the two-letter region code that InitForm puts
			// here. CreateParams appends this text under the OU key.
			tbCommonName.MaxLength = 2;
			tbCommonName.Name = "tbCommonName";
			tbCommonName.Size = new System.Drawing.Size(47, 20);
			tbCommonName.TabIndex = 10;
			tbToolTip.SetToolTip(tbCommonName, "CertificateGen_DNS_Tip");
			// 
			// btnSave
			// 
			btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			// The OK DialogResult set just above is applied to the form before the Click handler
			// runs. That lets EhButtonClick reset it to None and keep the dialog open.
			btnSave.Location = new System.Drawing.Point(185, 326);
			btnSave.Name = "btnSave";
			btnSave.Size = new System.Drawing.Size(75, 23);
			btnSave.TabIndex = 12;
			btnSave.Text = "SecurityZone_Save";
			btnSave.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(266, 326);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 13;
			btnCancel.Text = "Common_Cancel_Label";
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// cbKeySize
			// 
			cbKeySize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// The drop-down-list style set above blocks free typing, so SelectedItem can only be
			// one of the added items, which CreateParams casts to string.
			cbKeySize.FormattingEnabled = true;
			cbKeySize.Location = new System.Drawing.Point(153, 143);
			cbKeySize.Name = "cbKeySize";
			cbKeySize.Size = new System.Drawing.Size(94, 21);
			cbKeySize.TabIndex = 6;
			// 
			// cbValidityUnit
			// 
			cbValidityUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbValidityUnit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			cbValidityUnit.FormattingEnabled = true;
			cbValidityUnit.Location = new System.Drawing.Point(153, 116);
			cbValidityUnit.Name = "cbValidityUnit";
			cbValidityUnit.Size = new System.Drawing.Size(94, 21);
			cbValidityUnit.TabIndex = 5;
			// 
			// tbToolTip
			// 
			tbToolTip.AutoPopDelay = 5000;
			tbToolTip.InitialDelay = 50;
			tbToolTip.ReshowDelay = 100;
			// 
			// splitLine
			// 
			splitLine.Location = new System.Drawing.Point(12, 170);
			splitLine.Name = "splitLine";
			splitLine.Size = new System.Drawing.Size(329, 20);
			splitLine.TabIndex = 15;
			splitLine.Text = "Certificate_KeyOptions";
			splitLine.TextStart = 6;
			// 
			// CertificateGeneratorForm
			// 
			AcceptButton = btnSave;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(353, 358);
			Controls.Add(tbIPs);
			Controls.Add(splitLine);
			Controls.Add(lIPs);
			Controls.Add(tbSerialNumber);
			Controls.Add(tbCommonName);
			Controls.Add(lCN);
			Controls.Add(tbValidity);
			Controls.Add(tbOrgName);
			Controls.Add(cbKeySize);
			Controls.Add(lOrg);
			Controls.Add(cbValidityUnit);
			Controls.Add(tbCountry);
			Controls.Add(lCountry);
			Controls.Add(btnCancel);
			Controls.Add(btnSave);
			Controls.Add(tbDepartment);
			Controls.Add(lKeySize);
			Controls.Add(lDepartment);
			Controls.Add(lValidityUnit);
			Controls.Add(lSSLServerName);
			Controls.Add(lSeerialNumber);
			Controls.Add(tbSubject1);
			Controls.Add(lSubject1);
			Controls.Add(tbSubject);
			Controls.Add(lSubject);
			// The FixedDialog border and the disabled maximize and minimize boxes keep the form at
			// the fixed client size set above.
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Margin = new System.Windows.Forms.Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Certificate";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "x509 Certificate";
			((System.ComponentModel.ISupportInitialize)(tbValidity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(tbSerialNumber)).EndInit();
			ResumeLayout(false);
			PerformLayout();
			// Runs after layout resumes, so the final defaults come from InitForm rather than from
			// the designer values above.
			InitForm();
		}

		private System.ComponentModel.IContainer _f_componentmodel_i_container;
		private System.Windows.Forms.NumericUpDown tbValidity;
		private System.Windows.Forms.Label lSubject;
		private System.Windows.Forms.TextBox tbSubject;
		private System.Windows.Forms.Label lSubject1;
		private System.Windows.Forms.TextBox tbSubject1;
		private System.Windows.Forms.Label lSeerialNumber;
		private System.Windows.Forms.NumericUpDown tbSerialNumber;
		private System.Windows.Forms.Label lSSLServerName;
		private System.Windows.Forms.Label lValidityUnit;
		private System.Windows.Forms.Label lKeySize;
		private System.Windows.Forms.Label lIPs;
		private System.Windows.Forms.TextBox tbIPs;
		private System.Windows.Forms.TextBox tbCountry;
		private System.Windows.Forms.Label lCountry;
		private System.Windows.Forms.Label lOrg;
		private System.Windows.Forms.TextBox tbOrgName;
		private System.Windows.Forms.TextBox tbDepartment;
		private System.Windows.Forms.Label lDepartment;
		private System.Windows.Forms.Label lCN;
		private System.Windows.Forms.TextBox tbCommonName;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ComboBox cbKeySize;
		private System.Windows.Forms.ComboBox cbValidityUnit;
		private MySplitLine splitLine;
		private System.Windows.Forms.ToolTip tbToolTip;
		private System.Windows.Forms.ToolTip toolTip2;
		/// <summary>
		/// Holds the FeedSession built by the last successful Save. It stays null until then, and
		/// it keeps its old value when CreateParams throws.
		/// </summary>
		private FeedSession _f_result;

		/// <summary>
		/// The Save handler is attached here rather than in the constructor and removed in
		/// OnClosed, so each load and close pair adds and removes exactly one subscription.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			RegisterEventHandlers();
		}

		/// <summary>
		/// Removes the Save handler once the form has closed, so the closed form no longer keeps a
		/// subscription on btnSave.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			UnregisterEventHandlers();
		}

		/// <summary>
		/// Returns the stored result without rebuilding it; the value is null if no Save has
		/// succeeded.
		/// </summary>
		internal FeedSession GetCertificate()
		{
			return _f_result;
		}


		private void InitForm()
		{
			// Prefills the two-letter code of the current Windows region; a United States region
			// gives "US".
			tbCommonName.Text = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
			tbValidity.Value = 5;

			System.Random r = new System.Random();

			// Next(1, int.MaxValue) yields 1 through int.MaxValue - 1. That stays inside the
			// control's 1 to int.MaxValue range, so setting Value can't throw.
			tbSerialNumber.Value = (decimal) r.Next(1, int.MaxValue);

			cbValidityUnit.Items.Clear();
			cbValidityUnit.Items.AddRange(validityValues);
			// The year entry is selected so the unit combo never starts with no selection, and the
			// default 5 still gives 5 years.
			cbValidityUnit.SelectedItem = validityValues[1];

			cbKeySize.Items.Clear();
			cbKeySize.Items.AddRange(keyLengthValues);
			// Selects by string equality against the array entry, which makes 1024 the default key
			// size.
			cbKeySize.SelectedItem = "1024";
		}

		/// <summary>
		/// Drives a new CertificateStore2 through a fixed sequence of setting, cursor, page, count
		/// and location calls. It then builds the subject string, opens the store with the serial
		/// number and returns the store's cursor. Any exception from the store propagates to
		/// EhButtonClick.
		/// </summary>
		private FeedSession CreateParams()
		{
			// A new store is created on each call, so repeated Saves don't share store state.
			CertificateStore2 store = new CertificateStore2(null, new object());
			store.GetSetting("CertificateGen_Setting");
			store.SetCursor(new FeedSession());
			store.SetPageIndex(1);
			store.GetCursor().LoadItems("CertificateGen_Items");
			store.GetCursor().RegisterName("CertificateGen_Name");
			// The count is the entered number of days, or the entered number times 365 when the
			// year unit is selected, for example 5 years gives 1825. The unit combo also affects
			// which setting is requested below.
			store.SetCount((int) tbValidity.Value
				* (object.Equals(cbValidityUnit.SelectedItem, validityValues[0]) ? 1 : 365));

			// Requests the default setting only when the selected unit equals the literal
			// "CertificateGen_Unit". Otherwise the setting name gets the key size appended, for
			// example "CertificateGen_Prefix1024".
			if (!object.Equals(cbValidityUnit.SelectedItem, "CertificateGen_Unit"))
			{
				store.GetSetting("CertificateGen_Prefix" + cbKeySize.SelectedItem);
			}
			else
			{
				store.GetSetting("CertificateGen_Default");
			}

			// SelectedItem is cast straight to string; it holds one of the keyLengthValues strings
			// that InitForm added.
			store.SetStoreLocation((string) cbKeySize.SelectedItem);

			// The subject string is built in the fixed key order below, and empty fields are
			// skipped. With only tbSubject "A" and tbDepartment "x" filled, it becomes "C_NAME=A,
			// E=x".
			StringBuilder s = new StringBuilder();

			AppendIfNotEmpty(s, "C_NAME", tbSubject.Text);
			AppendIfNotEmpty(s, "CN", tbSubject1.Text);
			AppendIfNotEmpty(s, "E", tbDepartment.Text);
			AppendIfNotEmpty(s, "L", tbCountry.Text);
			AppendIfNotEmpty(s, "O", tbOrgName.Text);
			AppendIfNotEmpty(s, "OU", tbCommonName.Text);
			AppendIfNotEmpty(s, "ST", tbIPs.Text);

			// The cast to int fits because the serial control's Maximum is int.MaxValue.
			store.OpenStore(s.ToString(), (int) tbSerialNumber.Value);
			store.GetSetting("CertificateGen_Finish");

			return store.GetCursor();
		}

		/// <summary>
		/// Requires at least one of the two subject boxes to be non-empty; otherwise it shows an
		/// error box and returns false. Text made only of spaces counts as filled, because only
		/// null and empty are checked.
		/// </summary>
		private bool Validate()
		{
			if (string.IsNullOrEmpty(tbSubject.Text) && string.IsNullOrEmpty(tbSubject1.Text))
			{
				System.Windows.Forms.MessageBox.Show(this, "X509Certificate_Subject_Error", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Setting DialogResult to None, after a failed check or an exception, cancels the close
		/// that btnSave's OK result would cause. On success the form closes with OK and _f_result
		/// set.
		/// </summary>
		private void EhButtonClick(
			object sender,
			System.EventArgs e
		)
		{
			if (!Validate())
			{
				DialogResult = System.Windows.Forms.DialogResult.None;
			}
			else
			{
				try
				{
					_f_result = CreateParams();
				}
				catch (System.Exception excep)
				{
					// The exception message is appended directly after the "Notify" string, with
					// no separator.
					System.Windows.Forms.MessageBox.Show(this, "Notify" + excep.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					DialogResult = System.Windows.Forms.DialogResult.None;
				}
			}
		}

		private void RegisterEventHandlers()
		{
			btnSave.Click += new System.EventHandler(EhButtonClick);
		}

		private void UnregisterEventHandlers()
		{
			btnSave.Click -= new System.EventHandler(EhButtonClick);
		}

		/// <summary>
		/// The ", " separator is added only before the second and later pairs, so no leading or
		/// trailing comma appears. A null or empty value adds nothing, not even its key.
		/// </summary>
		private void AppendIfNotEmpty(System.Text.StringBuilder s, string key, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (s.Length > 0)
				{
					s.Append(", ");
				}

				s.Append(key).Append("=").Append(value);
			}
		}

		/// <summary>
		/// The component container, and with it the tooltips, is disposed only on explicit
		/// disposal. The child controls are released by base.Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _f_componentmodel_i_container != null)
			{
				_f_componentmodel_i_container.Dispose();
			}

			base.Dispose(disposing);
		}
}
}
