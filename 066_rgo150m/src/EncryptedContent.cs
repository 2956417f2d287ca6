/*
 * A DuH that may be left out. When F is null or zero-length, output.b(false) is called and the
 * base encoding is skipped. Reading calls the base only when input.R() is false.
 */
namespace rgo150m
{
	internal sealed class EncryptedContent : DuH
	{

		public EncryptedContent()
		{
		}

		public override void ih(Duz output)
		{
			bool hasContent = this.F != null && this.F.Length != 0;
			if (!hasContent)
			{
				output.b(false);
				return;
			}
			base.ih(output);
		}

		public override void iA(Duz input)
		{
			bool isEmpty = input.R();
			if (!isEmpty)
			{
				base.iA(input);
				return;
			}
		}
	}
}
