/*
 * Sets up the Keccak-based hash for a 224-bit digest and adds static helpers that pass through to
 * text boxes, a service controller and a CAPI blob. The constructor sets the size and rate before
 * it initializes. CloneHash copies the running state into a new instance.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class Sha224Provider : Keccak512
	{
		public Sha224Provider()
		{
			this.HashSizeValue = 224;
			// The 144-byte rate is the 200-byte Keccak state minus twice the 28-byte digest.
			this.RateBytes = 144;
			try
			{
				Sha224Core.InitializeHash<HashAlgorithm>(this, 'Τ', 962);
			}
			catch (Exception)
			{
			}
		}

		public override object CloneHash()
		{
			Sha224Provider clone = new Sha224Provider();
			this.CopyStateTo(clone);
			return clone;
		}

		[SecuritySafeCritical]
		static Sha224Provider()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static string GetServiceName<T0>(T0 service, short check, char key) where T0 : ServiceController
		{
			return service.ServiceName;
		}

		[SecuritySafeCritical]
		internal static void AllocateBlob<T0>(T0 blob, int size, int check, char key) where T0 : nsoftware.Sys.Internal.Public.CAPIBlob
		{
			blob.Allocate(size);
		}

		[SecuritySafeCritical]
		internal static void SetLines<T0>(T0 textBox, string[] lines, short check, int key) where T0 : TextBoxBase
		{
			// Assigning Lines replaces the whole text of the box.
			textBox.Lines = lines;
		}

		[SecuritySafeCritical]
		internal static string GetSelectedText<T0>(T0 textBox, char check, int key) where T0 : TextBoxBase
		{
			return textBox.SelectedText;
		}
	}
}
