/*
 * Holds one transfer's settings in seven scalar fields and twenty-one TextBuilder text fields,
 * each exposed through a Get/Set pair. Text setters call B on their builder and text getters
 * return w(), while scalar accessors assign and read the field directly. The constructor runs
 * ResetState, and Clone relies on CopyFrom, so every field added later needs a line in ResetState
 * and in CopyFrom.
 */
namespace ConnectionProperties
{
	internal sealed class TransferSettings : System.ICloneable
	{
		/// <summary>
		/// Scalar fields start at 0 or false through ResetState, which the constructor calls, and
		/// CopyFrom copies each one.
		/// </summary>
		private int retryCount;

		private bool isDirectory;

		private bool isLink;

		private long size;

		private int depth;

		private bool isHidden;

		private int priority;

		/// <summary>
		/// The text builders are created once with the instance and never reassigned. Setters and
		/// ResetState only change their contents, so each builder stays the same object for the
		/// life of the instance.
		/// </summary>
		private TextBuilder localPath = new TextBuilder();

		private TextBuilder remotePath = new TextBuilder();

		private TextBuilder targetPath = new TextBuilder();

		private TextBuilder ownerName = new TextBuilder();

		private TextBuilder groupName = new TextBuilder();

		private TextBuilder modeText = new TextBuilder();

		private TextBuilder timeText = new TextBuilder();

		private TextBuilder sizeText = new TextBuilder();

		private TextBuilder hashText = new TextBuilder();

		private TextBuilder contentType = new TextBuilder();

		private TextBuilder etag = new TextBuilder();

		private TextBuilder checksum = new TextBuilder();

		private TextBuilder location = new TextBuilder();

		private TextBuilder region = new TextBuilder();

		private TextBuilder storage = new TextBuilder();

		private TextBuilder tag = new TextBuilder();

		private TextBuilder key = new TextBuilder();

		private TextBuilder token = new TextBuilder();

		private TextBuilder mimeType = new TextBuilder();

		private TextBuilder encoding = new TextBuilder();

		private TextBuilder extra = new TextBuilder();

		public TransferSettings()
		{
			ResetState();
		}

		/// <summary>
		/// Calls a() on all twenty-one builders and zeroes the seven scalars. Calling it on a used
		/// instance makes every getter return what it returns on a new instance, so one object can
		/// be reused across transfers.
		/// </summary>
		public void ResetState()
		{
			retryCount = 0;
			isDirectory = false;
			isLink = false;
			size = 0L;
			depth = 0;
			isHidden = false;
			priority = 0;
			localPath.a();
			remotePath.a();
			targetPath.a();
			ownerName.a();
			groupName.a();
			modeText.a();
			timeText.a();
			sizeText.a();
			hashText.a();
			contentType.a();
			etag.a();
			checksum.a();
			location.a();
			region.a();
			storage.a();
			tag.a();
			key.a();
			token.a();
			mimeType.a();
			encoding.a();
			extra.a();
		}

		/// <summary>
		/// Text getters return w() of their builder at call time; the other text getters follow
		/// this same pattern.
		/// </summary>
		public string GetLocalPath()
		{
			string value = localPath.w();
			return value;
		}

		/// <summary>
		/// Text setters load the value into the existing builder with B rather than replacing the
		/// field; all the other text setters work the same way.
		/// </summary>
		public void SetLocalPath(string value)
		{
			localPath.B(value);
		}

		public string GetRemotePath()
		{
			string value = remotePath.w();
			return value;
		}

		public void SetRemotePath(string value)
		{
			remotePath.B(value);
		}

		public string GetTargetPath()
		{
			string value = targetPath.w();
			return value;
		}

		public void SetTargetPath(string value)
		{
			targetPath.B(value);
		}

		public string GetOwnerName()
		{
			string value = ownerName.w();
			return value;
		}

		public void SetOwnerName(string value)
		{
			ownerName.B(value);
		}

		public string GetGroupName()
		{
			string value = groupName.w();
			return value;
		}

		public void SetGroupName(string value)
		{
			groupName.B(value);
		}

		public string GetModeText()
		{
			string value = modeText.w();
			return value;
		}

		public void SetModeText(string value)
		{
			modeText.B(value);
		}

		public string GetTimeText()
		{
			string value = timeText.w();
			return value;
		}

		public void SetTimeText(string value)
		{
			timeText.B(value);
		}

		public string GetSizeText()
		{
			string value = sizeText.w();
			return value;
		}

		public void SetSizeText(string value)
		{
			sizeText.B(value);
		}

		public string GetHashText()
		{
			string value = hashText.w();
			return value;
		}

		public void SetHashText(string value)
		{
			hashText.B(value);
		}

		public string GetContentType()
		{
			string value = contentType.w();
			return value;
		}

		public void SetContentType(string value)
		{
			contentType.B(value);
		}

		public string GetEtag()
		{
			string value = etag.w();
			return value;
		}

		public void SetEtag(string value)
		{
			etag.B(value);
		}

		public string GetChecksum()
		{
			string value = checksum.w();
			return value;
		}

		public void SetChecksum(string value)
		{
			checksum.B(value);
		}

		public string GetLocation()
		{
			string value = location.w();
			return value;
		}

		public void SetLocation(string value)
		{
			location.B(value);
		}

		public string GetRegion()
		{
			string value = region.w();
			return value;
		}

		public void SetRegion(string value)
		{
			region.B(value);
		}

		public string GetStorage()
		{
			string value = storage.w();
			return value;
		}

		public void SetStorage(string value)
		{
			storage.B(value);
		}

		public string GetTag()
		{
			string value = tag.w();
			return value;
		}

		public void SetTag(string value)
		{
			tag.B(value);
		}

		public int GetRetryCount()
		{
			int value = retryCount;
			return value;
		}

		/// <summary>
		/// No range check is made: any int, negative included, is stored as given. SetDepth and
		/// SetPriority behave the same way.
		/// </summary>
		public void SetRetryCount(int value)
		{
			retryCount = value;
		}

		public bool GetIsDirectory()
		{
			bool value = isDirectory;
			return value;
		}

		public void SetIsDirectory(bool value)
		{
			isDirectory = value;
		}

		public string GetKey()
		{
			string value = key.w();
			return value;
		}

		public void SetKey(string value)
		{
			key.B(value);
		}

		public string GetToken()
		{
			string value = token.w();
			return value;
		}

		public void SetToken(string value)
		{
			token.B(value);
		}

		public bool GetIsLink()
		{
			bool value = isLink;
			return value;
		}

		public void SetIsLink(bool value)
		{
			isLink = value;
		}

		public long GetSize()
		{
			long value = size;
			return value;
		}

		/// <summary>
		/// Accepts any long, including negative values; ResetState puts it back to 0.
		/// </summary>
		public void SetSize(long value)
		{
			size = value;
		}

		public int GetDepth()
		{
			int value = depth;
			return value;
		}

		public void SetDepth(int value)
		{
			depth = value;
		}

		public string GetMimeType()
		{
			string value = mimeType.w();
			return value;
		}

		public void SetMimeType(string value)
		{
			mimeType.B(value);
		}

		public bool GetIsHidden()
		{
			bool value = isHidden;
			return value;
		}

		public void SetIsHidden(bool value)
		{
			isHidden = value;
		}

		public string GetEncoding()
		{
			string value = encoding.w();
			return value;
		}

		public void SetEncoding(string value)
		{
			encoding.B(value);
		}

		public int GetPriority()
		{
			int value = priority;
			return value;
		}

		public void SetPriority(int value)
		{
			priority = value;
		}

		public string GetExtra()
		{
			string value = extra.w();
			return value;
		}

		public void SetExtra(string value)
		{
			extra.B(value);
		}

		/// <summary>
		/// Returns a new instance filled through CopyFrom, so the clone has its own text values.
		/// </summary>
		public object Clone()
		{
			TransferSettings value = new TransferSettings();
			value.CopyFrom(this);
			return value;
		}

		/// <summary>
		/// Copies all 28 values through this object's setters and other's getters, so every field
		/// is overwritten and nothing is kept from before. Text moves as strings from other's w()
		/// into this object's own builders. other must not be null.
		/// </summary>
		public void CopyFrom(TransferSettings other)
		{
			SetLocalPath(other.GetLocalPath());
			SetRemotePath(other.GetRemotePath());
			SetTargetPath(other.GetTargetPath());
			SetOwnerName(other.GetOwnerName());
			SetGroupName(other.GetGroupName());
			SetModeText(other.GetModeText());
			SetTimeText(other.GetTimeText());
			SetSizeText(other.GetSizeText());
			SetHashText(other.GetHashText());
			SetContentType(other.GetContentType());
			SetEtag(other.GetEtag());
			SetChecksum(other.GetChecksum());
			SetLocation(other.GetLocation());
			SetRegion(other.GetRegion());
			SetStorage(other.GetStorage());
			SetTag(other.GetTag());
			SetRetryCount(other.GetRetryCount());
			SetIsDirectory(other.GetIsDirectory());
			SetKey(other.GetKey());
			SetToken(other.GetToken());
			SetIsLink(other.GetIsLink());
			SetSize(other.GetSize());
			SetDepth(other.GetDepth());
			SetMimeType(other.GetMimeType());
			SetIsHidden(other.GetIsHidden());
			SetEncoding(other.GetEncoding());
			SetPriority(other.GetPriority());
			SetExtra(other.GetExtra());
		}
	}
}
