using System;
using System.Windows.Forms;
using MelmeTro.core;

namespace Ciphers
{
	internal partial class MainForm : Form, IEntryWriter
	{
		/// <summary>
		/// One handler serves five buttons and tells them apart by sender; a sender matching none
		/// of them does nothing.
		/// </summary>
		private void ImportButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (sender == applyButton)
				{
					// The list is refreshed only after ShowResult returns, so a throw leaves the
					// view as it was.
					ShowResult(2, filterBox.Text, passwordTextBox.Text);
					RefreshItems(keyListView);
				}
				else if (sender == enumerationState.removeButton)
				{
					ShowItem(new FeedSession(6, enumerationState.titleBox.Text, enumerationState.urlBox.Text, "app"));
				}
				else if (sender == browseButton2)
				{
					ShowDetails(new FeedSession(14, enumerationState.descriptionBox.Text, notesBox.Text, "ssl"));
				}
				else if (sender == enumerationState.browseButton)
				{
					ApplyEntry(new FeedSession(enumerationState.pathBox.Text));
				}
				else if (sender == enumerationState.cancelButton)
				{
					ReadEntry(new FeedSession(10, enumerationState.notesBox.Text, "ssl", "rdbg"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, StringResolver.DecodeString(null, 8, null, 985243427), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void ShowImportDialog(object sender, EventArgs e)
		{
			try
			{
				ConfigurationForm importForm = new ConfigurationForm();
				// The service is used only when the dialog closes with OK; Cancel or closing the
				// window changes nothing.
				if (ChecksumProcessor.ShowModal(importForm, this, 866, 894) == DialogResult.OK)
				{
					controller.Impersonate(importForm.GetServiceName(), importForm.GetServicePath());
					// Runs after Impersonate so the source list shows the newly imported service.
					this.RefreshSourceList();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, NodeCursor.Describe(ex, 63, 58), StringTable.DecodeString(1115152063, 0, null), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void ShowPublicKeyForm(object sender, EventArgs e)
		{
			// Without options there is nothing to show, so the click is silently ignored.
			if (enumerationState.options != null)
			{
				Form form = new PublicKeyForm(enumerationState.options);
				ChecksumProcessor.ShowModal(form, this, 95, 67);
			}
		}

		private void ShowCertificateGenerator(object sender, EventArgs e)
		{
			// When the major version is above 5 the generator is refused with a message and never
			// opened.
			if (CipherHelpers.GetMajor(XteaCryptoTransform.GetVersion(ProviderFactory.GetOSVersion('\u0096', 144), 275, '\u0148'), 641, 694) > 5)
			{
				CryptoRandom.ShowMessage(StringResolver.DecodeString(null, 8, null, 985235662), 280, '\u010d');
				return;
			}
			CertificateGeneratorForm certificateGeneratorForm = new CertificateGeneratorForm();
			if (ChecksumProcessor.ShowModal(certificateGeneratorForm, this, 823, 811) == DialogResult.OK)
			{
				INameList certificate = certificateGeneratorForm.GetCertificate();
				RefreshItems(certificateListView);
				// FillList runs only when the refreshed list holds items; the cast yields null if
				// the certificate is not a FeedSession.
				if (ChannelDecoder.GetItems(certificateListView, 76, 54).Count > 0)
				{
					FillList(certificateListView, certificate as FeedSession);
				}
			}
		}

		[System.Security.SecuritySafeCritical]
		static MainForm()
		{
			ResourceProvider.RegisterResourceResolver();
			formatProvider = PayloadProcessor.GetInvariantCulture(225, 245);
		}
	}
}
