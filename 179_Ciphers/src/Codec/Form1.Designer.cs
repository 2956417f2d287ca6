using System;
using System.Windows.Forms;

namespace Codec
{
	internal partial class MainForm : Form, IBatchWriter
	{
		private void HandleGenerateClick(object sender, EventArgs e)
		{
			try
			{
				if (sender == deleteButton)
				{
					SetStatus(2, converter.AuthPasswordText.Text, converter.LogPathText.Text);
					RefreshList(certificateList);
				}
				else if (sender == convertButton)
				{
					ShowItem(new ButtonBinding(6, descriptionBox.Text, converter.LogLevelText.Text, NumberHelper.GetString(5, 8, 1108394512)));
				}
				else if (sender == importButton)
				{
					ShowItemLink(new ButtonBinding(14, dateBox.Text, converter.HostText.Text, NumberHelper.GetString(7, 7, 1108394527)));
				}
				else if (sender == converter.CertBrowseButton)
				{
					SaveItem(new ButtonBinding(converter.KeyPathText.Text));
				}
				else if (sender == browseButton2)
				{
					AddItem(new ButtonBinding(10, fileNameBox.Text, StringResolver.Decode(8, typeof(BlockTransformer), 2007796672, null), NumberHelper.GetString(1, 5, 1108394525)));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, AssemblyLoader.DecodeSecondary('c', 695922964, 8, 8), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void HandleConfigClick(object sender, EventArgs e)
		{
			try
			{
				PathDialog dialog = new PathDialog();
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					controls.Impersonate(dialog.PathText(), dialog.NameText());
					UpdateOutputText();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, NumberHelper.GetString(7, 3, 1108394527), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void HandlePublicKeyClick(object sender, EventArgs e)
		{
			if (actionBinding != null)
			{
				MelmeTro.core.PublicKeyForm form = new MelmeTro.core.PublicKeyForm(actionBinding);
				form.ShowDialog(this);
			}
		}

		private void HandleCertificateClick(object sender, EventArgs e)
		{
			if (Environment.OSVersion.Version.Major > 5)
			{
				MelmeTro.core.CertificateGeneratorForm form = new MelmeTro.core.CertificateGeneratorForm();
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					object result = form.GetResult();
					RefreshList(converter.ServerList);
					if (converter.ServerList.Items.Count > 0)
					{
						FillListView(converter.ServerList, result as ButtonBinding);
					}
				}
			}
			else
			{
				MessageBox.Show(StringResolver.Decode(4, typeof(RsaKeyBlock), 2007796347, null));
			}
		}

		static MainForm()
		{
			PacketCodec.RegisterResourceResolver();
			formatProvider = EndpointPair.CultureFor(318, 282);
		}
	}

	internal sealed class ExtendedMainForm : MainForm
	{
		public ExtendedMainForm(ButtonBinding binding, int value) : base(value)
		{
			ApplyBinding(binding);
		}

		public ButtonBinding RetrieveBinding()
		{
			INameList current = CurrentItem();
			ButtonBinding binding = (object)current as ButtonBinding;
			return binding;
		}

		public void ApplyBinding(ButtonBinding settings)
		{
			ProcessItem(settings);
		}

		static ExtendedMainForm()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static string ConvertToString<T0>(T0 value, int first, char second)
		{
			return Convert.ToString((object)value);
		}

		internal static int IndexOfChar<T0>(T0 text, char value, int first, int second) where T0 : class
		{
			return ((string)(object)text).IndexOf(value);
		}
	}
}
