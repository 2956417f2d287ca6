// Stand-in for the certificate selection dialog of the certificate library, which is not in this
// tree: it lists the certificates of the user's and the machine's "MY" stores and, when key files
// are allowed, lets a PEM key file be chosen. Cert is the choice, or null.
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace App.CertificateSelection
{
	internal sealed class CertificateSelectorForm : Form
	{
		const int CERT_STORE_USER = 0;
		const int CERT_STORE_MACHINE = 1;
		const int CERT_STORE_PEMKEYFILE = 6;

		ListBox _list = new ListBox();
		Button _keyFile = new Button();

		public ClientCertificate Cert;

		public CertificateSelectorForm(ClientCertificate current, int mode)
		{
			Cert = current;
			Text = "Select Certificate";
			ClientSize = new Size(480, 300);
			_list.SetBounds(8, 8, 464, 250);
			_list.DoubleClick += delegate { Choose(); };
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(316, 266, 75, 25);
			ok.Click += delegate { Choose(); };
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(397, 266, 75, 25);
			_keyFile.Text = "Key file...";
			_keyFile.SetBounds(8, 266, 90, 25);
			_keyFile.Visible = false;
			_keyFile.Click += delegate { ChooseKeyFile(); };
			Controls.AddRange(new Control[] { _list, ok, cancel, _keyFile });
			CancelButton = cancel;
			AddStore(CERT_STORE_USER, StoreLocation.CurrentUser);
			AddStore(CERT_STORE_MACHINE, StoreLocation.LocalMachine);
		}

		public void AllowKeyFiles()
		{
			_keyFile.Visible = true;
		}

		void AddStore(int storeType, StoreLocation location)
		{
			X509Store store = new X509Store(StoreName.My, location);
			try
			{
				store.Open(OpenFlags.ReadOnly);
				foreach (X509Certificate2 cert in store.Certificates)
					_list.Items.Add(new Entry(new ClientCertificate(storeType, "MY", "", cert.Subject)));
			}
			catch (Exception)
			{
				// A store that cannot be opened lists nothing.
			}
			finally
			{
				store.Close();
			}
		}

		void Choose()
		{
			if (_list.SelectedItem == null)
				return;
			Cert = ((Entry)_list.SelectedItem).Cert;
			DialogResult = DialogResult.OK;
		}

		void ChooseKeyFile()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "PEM Files (*.pem;*.key)|*.pem;*.key|All Files (*.*)|*.*";
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			Cert = new ClientCertificate(CERT_STORE_PEMKEYFILE, dialog.FileName, "", "");
			DialogResult = DialogResult.OK;
		}

		sealed class Entry
		{
			public ClientCertificate Cert;

			public Entry(ClientCertificate cert) { Cert = cert; }

			public override string ToString() { return Cert.GetSubject(); }
		}
	}
}
