/*
 * A message variant whose handler factory returns a new RoutedPayload bound to this message.
 */
using db3;
using System.Data.Common;

namespace Archiving
{
    internal sealed class MessageSession : MimeMessage2
	{
		public MessageSession(object source) : base(null, source)
		{
		}

		protected internal override MimePart CreateHandler()
		{
			MimePart part = new RoutedPayload(false, this);
			return part;
		}
	}
}
