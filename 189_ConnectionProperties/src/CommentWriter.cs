/*
 * Archive writer that accepts data through WriteData and serves the writetoprogressevent and
 * FileComment properties by name, passing every other property to ArchiveBase. The file comment
 * behind that property is held apart from the comment set by SetComment.
 */
namespace ConnectionProperties
{
	internal sealed class CommentWriter : ArchiveBase, IArchiveWriter
	{
		private ByteStream output = null;

		private string fileComment = "";

		private string comment = "";

		private byte[] pending = EmptyBytes.f;

		public CommentWriter(object handle, object owner) : base(owner)
		{
			// A handle that is not an ArchiveHandle is ignored, and jeh keeps its previous value.
			bool notHandle = !(handle is ArchiveHandle);
			if (!notHandle)
			{
				jeh = (ArchiveHandle)handle;
			}
		}

		public void WriteData(byte[] data, int offset, int count)
		{
			byte[] slice = data;
			// A non-zero offset is copied into a fresh array, so N always receives data starting
			// at index 0.
			if (offset != 0)
			{
				slice = new byte[count];
				System.Buffer.BlockCopy(data, offset, slice, 0, count);
			}
			this.N(slice, count, jen, jel);
		}

		public void SetComment(string value)
		{
			bool idle = !(jeb == 2);
			if (!idle)
			{
				Q(125, "Component is busy.");
			}
			comment = base.j(value);
		}

		protected internal override string GetPropertyValue(ChannelRequest request)
		{
			string result;
			bool other = !request.u("writetoprogressevent");
			if (!other)
			{
				bool isSet = !request.l();
				if (!isSet)
				{
					result = string.Concat(this.N());
				}
				else
				{
					l(request.G());
					result = "";
				}
			}
			else
			{
				other = !request.u("FileComment");
				if (!other)
				{
					bool isSet = !request.l();
					if (!isSet)
					{
						result = fileComment;
					}
					else
					{
						fileComment = request.t();
						result = "";
					}
				}
				else
				{
					result = base.GetPropertyValue(request);
				}
			}
			return result;
		}

		protected internal override void OnBlockEnd()
		{
		}
	}
}
