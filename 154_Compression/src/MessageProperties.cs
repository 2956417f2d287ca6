/*
 * Wraps a properties value with number 18 and fields at fixed indices. The indices are: message id
 * 0, creation time 1, settled flag 2, two ints at 3 and 4, nested TargetSection and SourceSection
 * at 5 and 6, absolute expiry 9 and a content-type number at 10. Absent entries read as null, 0 or
 * false. The int getters use nm with no default, and the Has* methods pass an index to D.
 */
namespace Compression
{
	internal sealed class MessageProperties : AmqpValue
	{
		public string GetMessageId()
		{
			string text = this.X(base.e(0), null);
			return text;
		}

		public long GetCreationTime()
		{
			long num = this.s(base.e(1), 0L);
			return num;
		}

		public bool IsSettled()
		{
			bool flag = this.o(base.e(2), false);
			return flag;
		}

		public int GetGroupSequence()
		{
			int num = this.nm(base.e(3));
			return num;
		}

		public int GetReplyCount()
		{
			int num = this.nm(base.e(4));
			return num;
		}

		public long GetAbsoluteExpiry()
		{
			long num = this.s(base.e(9), 0L);
			return num;
		}

		public long GetContentTypeCode()
		{
			// The content type is read with r rather than the s used by the other long getters.
			long num = this.r(base.e(10), 0L);
			return num;
		}

		public bool HasReplyTo()
		{
			bool flag = this.D(3);
			return flag;
		}

		public bool HasSubject()
		{
			bool flag = this.D(4);
			return flag;
		}

		public bool HasTo()
		{
			bool flag = this.D(5);
			return flag;
		}

		public bool HasCorrelationId()
		{
			bool flag = this.D(9);
			return flag;
		}

		public bool HasGroupId()
		{
			bool flag = this.D(10);
			return flag;
		}

		public void SetMessageId(string value)
		{
			this.w(AmqpValue.i(value), 0);
		}

		public void SetCreationTime(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetSettled(bool value)
		{
			this.w(AmqpValue.h(value), 2);
		}

		public void SetGroupSequence(int value)
		{
			this.w(AmqpValue.X(value), 3);
		}

		public void SetReplyCount(int value)
		{
			this.w(AmqpValue.X(value), 4);
		}

		/// <summary>
		/// Target and source are stored as nested section values rather than as plain strings.
		/// </summary>
		public void SetTargetData(TargetSection value)
		{
			this.w(value, 5);
		}

		public void SetSourceData(SourceSection value)
		{
			this.w(value, 6);
		}

		public void SetAbsoluteExpiry(long value)
		{
			this.w(AmqpValue.r(value), 9);
		}

		public void SetContentType(long value)
		{
			// The content type is written with AmqpValue.l, while the other long setters use
			// AmqpValue.r.
			this.w(AmqpValue.l(value), 10);
		}

		public MessageProperties()
		{
			this.m(AmqpValue.l(18L));
			this.T(192);
		}
	}
}
