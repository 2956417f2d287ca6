/*
 * Holds a list of CompositeTransform children under Channel 49. CreateChild makes each new child a
 * CompositeTransform, and Serialize writes every child into one nested segment. Each static helper
 * touches a Windows Forms or certificate object only when key XOR check matches its set value;
 * otherwise it returns null or false, or does nothing.
 */
using Ciphers;
using System.Windows.Forms;
using System.Drawing;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace Ciphers
{
	internal sealed class RenderStage : ChildContainer
	{
		public RenderStage()
		{
			Channel = 49;
		}

		public override void Serialize(BerStream output)
		{
			BerStream inner = new BerStream();
			for (int index = 0; index < base.items.Size(); index++)
			{
				if (!(base.items.Get(index) is CompositeTransform))
				{
					// The first child that is not a CompositeTransform aborts the write; children
					// already serialized stay in inner, which is then never written to output.
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(1, 1889564788, 'F'));
				}
				((CompositeTransform)base.items.Get(index)).Serialize(inner);
			}
			inner.SetStateLength(Channel);
			output.WriteSegment(inner.EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			return new CompositeTransform();
		}

		[System.Security.SecuritySafeCritical]
		static RenderStage()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static void ConfigureTextRendering(bool useCompatible, int key, int check)
		{
			if ((key ^ check) - 87 == 0)
			{
				// Windows Forms accepts this call only before the application creates its first
				// window.
				Application.SetCompatibleTextRenderingDefault(useCompatible);
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static X509ExtensionCollection GetExtensions<T0>(T0 certificate, int key, char check) where T0 : X509Certificate2
		{
			if ((check ^ key) - 48 != 0)
			{
				return null;
			}
			return certificate.Extensions;
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetKeyAlgorithmName<T0>(T0 certificate, char key, short check) where T0 : X509Certificate
		{
			if ((key ^ check) - 17 != 0)
			{
				return null;
			}
			return certificate.GetKeyAlgorithm();
		}

		[System.Security.SecuritySafeCritical]
		internal static void ConfigureListView<T0>(T0 listView, bool value, char key, short check) where T0 : ListView
		{
			if ((key ^ check) - 17 == 0)
			{
				// Both properties get the same value.
				listView.MultiSelect = value;
				listView.FullRowSelect = value;
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static void SetImageTransparentColor<T0>(T0 item, Color color, char key, int check) where T0 : ToolStripItem
		{
			if ((key ^ check) - 7 == 0)
			{
				item.ImageTransparentColor = color;
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static bool FocusControl<T0>(T0 control, short key, char check) where T0 : Control
		{
			if ((check ^ key) - 120 != 0)
			{
				return false;
			}
			// Focus returns whether the control actually took focus, so false can mean either a
			// failed check or a refused focus.
			return control.Focus();
		}
	}
}
