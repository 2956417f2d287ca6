/*
 * Wraps each Lw callback's args in a new heU, calls l(true) on it, and passes it to the stored
 * handler.
 */
namespace owo230N
{
	internal sealed class rpA : gON
	{
		private ggr handler = null;

		public rpA(ggr target)
		{
			this.handler = target;
		}

		public void Lw(heY sender, rZI args)
		{
			heU message;
			bool isMissing;
			// With no handler set, Lw silently drops the event.
			isMissing = this.handler == null;
			if (!isMissing)
			{
				message = new heU(args);
				message.l(true);
				this.handler.pv(message);
			}
		}
	}
}
