/*
 * Wraps a ZipArchiver behind a settings-style API: the constructor creates the archiver and sets
 * its starting values, and every getter and setter then forwards to it, either to archive-level
 * values or to the entry at a given index in its item list. Setters and actions catch EdiException
 * and rethrow it wrapped in ClientException, while most getters have no try block and let
 * exceptions through unchanged. An optional CompressionListener receives the Notify* calls. All
 * members read the archiver field, so they are meant to be used before Dispose sets it to null.
 */
using System;
using System.IO;

namespace Archiving {
	internal class CompressionSettings : SettingsBase, ICompressionCore, IDisposable {
		public CompressionSettings () : this (null) { }
		public CompressionSettings (CompressionListener listener) : this (listener, null) { }
		/// <summary>
		/// Created once in the constructor and owned by this instance. It is released and set to
		/// null in Dispose.
		/// </summary>
		private ZipArchiver archiver = null;
		/// <summary>
		/// May be null, in which case each Notify* method does nothing.
		/// </summary>
		private CompressionListener listener = null;
		/// <summary>
		/// When owner is null, this instance is passed to ZipArchiver as its owner, so the archiver
		/// always receives a non-null owner object.
		/// </summary>
		public CompressionSettings (CompressionListener listener, Object owner) {
			this.listener = listener;
			// An EdiException here is swallowed. If the ZipArchiver constructor throws, archiver
			// stays null. If a later setter throws, the remaining defaults are skipped and the
			// object is still returned.
			try {
				archiver = new ZipArchiver (this, (owner == null) ? (Object)(this) : (Object)(owner));
				archiver.SetArchiveFileName("");
				archiver.SetDefaultMethod(3);
				// GetMethodId reads this buffer-size value, so a new instance reports method id 0,
				// which GetMethodName maps to "LZMA".
				archiver.SetBufferSize(0);
				archiver.SetFileName("");
				((NativeSettingsBase)archiver).SetFolder("");
				((NativeSettingsBase)archiver).SetEncrypted(true);
				archiver.SetTempFolder("");
				archiver.SetHeaderEncrypted(true);
			}
			catch (EdiException) {}
		}

		/// <summary>
		/// Guarded by the null check, so calling it a second time is a no-op instead of disposing
		/// the archiver twice.
		/// </summary>
		public void Dispose () {
			if (archiver != null) {
				archiver.Dispose ();
				archiver = null;
			}
		}
		public virtual   String GetLabel ()
		{
			String label;
			label = archiver.GetArchiveFileName();
			return label;
		}
		public virtual   void SetLabel (String label)
		{
			try {
				archiver.SetArchiveFileName(label);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the archiver's default-method value, the same value the constructor sets to 3.
		/// </summary>
		public virtual   int GetThreadCount ()
		{
			int count;
			count = archiver.GetDefaultMethod();
			return count;
		}
		public virtual   void SetThreadCount (int count)
		{
			try {
				archiver.SetDefaultMethod(count);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the archiver's buffer-size value, which SetMethodId writes, so the two round-trip.
		/// </summary>
		public virtual   int GetMethodId ()
		{
			int methodId;
			methodId = archiver.GetBufferSize();
			return methodId;
		}
		public virtual   String GetMethodName ()
		{
			int methodId;
			String name;
			try {
				methodId = GetMethodId();
				// Maps ids 0 to 5 to names, for example 4 gives "DEFLATE". Any other id, such as 6
				// or -1, throws EdiException, which the catch below turns into ClientException.
				switch (methodId) {
					case 0:
						name = "LZMA";
						break;
					case 1:
						name = "BZIP_2";
						break;
					case 2:
						name = "DELTA";
						break;
					case 3:
						name = "COPY";
						break;
					case 4:
						name = "DEFLATE";
						break;
					case 5:
						name = "LZMA_2";
						break;
					default :
						throw new EdiException("The Enum value '" + methodId + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return name;
		}
		public virtual   void SetMethodId (int methodId)
		{
			try {
				archiver.SetBufferSize(methodId);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The inverse of GetMethodName, and it goes through SetMethodId, so the id ends up in the
		/// buffer-size slot.
		/// </summary>
		public virtual   void SetMethodName (String name)
		{
			try {
				if (name == null) {
					throw new EdiException("The Enum string value can\'t be null.");
				}
				// Upper-casing makes the match case-insensitive, so "lzma_2" selects id 5. A null
				// name is rejected first, because ToUpper would otherwise throw
				// NullReferenceException, which this catch does not handle.
				switch (name.ToUpper()) {
					case "LZMA":
						SetMethodId(0);
						break;
					case "BZIP_2":
						SetMethodId(1);
						break;
					case "DELTA":
						SetMethodId(2);
						break;
					case "COPY":
						SetMethodId(3);
						break;
					case "DEFLATE":
						SetMethodId(4);
						break;
					case "LZMA_2":
						SetMethodId(5);
						break;
					default :
						throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   String GetFileName ()
		{
			String fileName;
			fileName = archiver.GetFileName();
			return fileName;
		}
		public virtual   void SetFileName (String fileName)
		{
			try {
				archiver.SetFileName(fileName);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   String GetFolder ()
		{
			String folder;
			folder = archiver.GetFolder();
			return folder;
		}
		public virtual   void SetFolder (String folder)
		{
			try {
				((NativeSettingsBase)archiver).SetFolder(folder);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This and the following property members index into archiver.GetItems() and cast the
		/// element to ArchiveFileEntry. Any exception from that lookup or cast escapes unwrapped in
		/// getters, and setters wrap only EdiException.
		/// </summary>
		public virtual   int GetIntProperty (int index)
		{
			int value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).UserId();
			return value;
		}
		public virtual   void SetIntProperty (int index, int value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetUserId(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   long GetLongProperty (int index)
		{
			long value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).FileSize();
			return value;
		}
		public virtual   void SetLongProperty (int index, long value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetFileSize(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   String GetStringProperty (int index)
		{
			String value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).GroupName();
			return value;
		}
		public virtual   void SetStringProperty (int index, String value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetGroupName(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read-only: no setter writes DataOffset, and the same holds for GetTimeProperty and
		/// GetDateProperty below.
		/// </summary>
		public virtual   long GetSizeProperty (int index)
		{
			long value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).DataOffset();
			return value;
		}
		public virtual   int GetFlagProperty (int index)
		{
			int value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).LinkIndex();
			return value;
		}
		public virtual   void SetFlagProperty (int index, int value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetLinkIndex(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   int GetCountProperty (int index)
		{
			int value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).IsEnabled();
			return value;
		}
		/// <summary>
		/// Writes through SetIndex, while GetCountProperty reads IsEnabled, so a value set here is
		/// not what GetCountProperty returns.
		/// </summary>
		public virtual   void SetCountProperty (int index, int value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetIndex(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   long GetTimeProperty (int index)
		{
			long value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).ModifiedTime();
			return value;
		}
		public virtual   String GetTextProperty (int index)
		{
			String value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).FileName();
			return value;
		}
		public virtual   void SetTextProperty (int index, String value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetFileName(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   long GetDateProperty (int index)
		{
			long value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).EntrySize();
			return value;
		}
		public virtual   byte[] GetBytesProperty (int index)
		{
			byte[] value;
			value = ((ArchiveFileEntry)archiver.GetItems()[index]).Content();
			return value;
		}
		/// <summary>
		/// Decodes the entry's raw content with the archiver's current encoding. SetPayloadText
		/// encodes with the same encoding.
		/// </summary>
		public virtual   String GetDecodedTextProperty (int index)
		{
			try {
				return TextCodec2.Decode(((ArchiveFileEntry)archiver.GetItems()[index]).Content(), archiver.GetEncoding());
			}
			catch (EdiException e) {
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Cloning means later changes to the caller's array do not reach the stored content. A
		/// null array is passed on as null.
		/// </summary>
		public virtual   void SetBytesProperty (int index, byte[] value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetContent(value != null ? (byte[])value.Clone() : null);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores only the slice chosen by offset and length, produced by ByteConverter.CopyRange.
		/// For example, offset 2 and length 3 select value[2], value[3] and value[4].
		/// </summary>
		public virtual   void SetBytesRangeProperty (int index, byte[] value, int offset, int length)
		{
			byte[] range;
			try {
				range = ByteConverter.CopyRange(value, offset, length);
				((ArchiveFileEntry)archiver.GetItems()[index]).SetContent(range);
			}
			catch (EdiException e) {
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Converts with ByteConverter.GetBytes, not with the archiver encoding that
		/// GetDecodedTextProperty uses to read content back.
		/// </summary>
		public virtual   void SetEncodedTextProperty (int index, String value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetContent(ByteConverter.GetBytes(value));
			}
			catch (EdiException e) {
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// The entry's data stream is cast to System.IO.Stream. A value of another type throws
		/// InvalidCastException.
		/// </summary>
		public virtual   System.IO.Stream GetStreamProperty (int index)
		{
			System.IO.Stream value;
			value = (System.IO.Stream)((ArchiveFileEntry)archiver.GetItems()[index]).DataStream();
			return value;
		}
		/// <summary>
		/// The argument must actually be a NativeStream. Otherwise the cast throws
		/// InvalidCastException, which the EdiException catch does not wrap. The same applies to
		/// AddStream and AddStreamFromSource.
		/// </summary>
		public virtual   void SetStreamProperty (int index, System.IO.Stream value)
		{
			try {
				((ArchiveFileEntry)archiver.GetItems()[index]).SetDataStream((NativeStream)value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   bool IsEncrypted ()
		{
			bool encrypted;
			encrypted = archiver.IsEncrypted();
			return encrypted;
		}
		public virtual   void SetEncrypted (bool encrypted)
		{
			try {
				((NativeSettingsBase)archiver).SetEncrypted(encrypted);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the archiver's temp-folder value, the same slot SetPassword writes.
		/// </summary>
		public virtual   String GetPassword ()
		{
			String password;
			password = archiver.GetTempFolder();
			return password;
		}
		public virtual   void SetPassword (String password)
		{
			try {
				archiver.SetTempFolder(password);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   bool IsHeaderEncrypted ()
		{
			bool encrypted;
			encrypted = archiver.IsHeaderEncrypted();
			return encrypted;
		}
		public virtual   void SetHeaderEncrypted (bool encrypted)
		{
			try {
				archiver.SetHeaderEncrypted(encrypted);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Replaces the archiver's loaded data with the given bytes. SetPayloadRange and
		/// SetPayloadText prepare bytes first and feed the same LoadFromBytes call.
		/// </summary>
		public virtual   void SetPayload (byte[] data)
		{
			try {
				archiver.LoadFromBytes(data);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void SetPayloadRange (byte[] data, int offset, int length)
		{
			try {
				archiver.LoadFromBytes(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Text is turned into bytes with the archiver's current encoding before loading, so
		/// changing the encoding changes the bytes that are loaded.
		/// </summary>
		public virtual   void SetPayloadText (String text)
		{
			try {
				archiver.LoadFromBytes(TextCodec2.Encode(text, archiver.GetEncoding()));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Initialize, Finish and Prepare map to the archiver's Initialize, AddFiles and
		/// CommitChanges. Only the archiver decides what order it accepts.
		/// </summary>
		public virtual   void Initialize ()
		{
			try {
				archiver.Initialize();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void Finish ()
		{
			try {
				archiver.AddFiles();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void Prepare ()
		{
			try {
				archiver.CommitChanges();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Looks the given string up as an archiver setting and returns its value.
		/// </summary>
		public virtual   String ResolvePath (String path)
		{
			try {
				return archiver.GetSettingValue(path);
			}
			catch (EdiException e) {
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Forwards to DeleteEntries. RemoveItem below uses the archiver's separate RemoveItem
		/// call.
		/// </summary>
		public virtual   void ExcludeItem (String name)
		{
			try {
				archiver.DeleteEntries(name);
			}
			catch (EdiException e) {
				throw new ClientException(e);
			}
		}
		/// <summary>
		/// Forwards to ExtractFile for the named entry. ClearItems likewise forwards to ExtractAll.
		/// </summary>
		public virtual   void AddItem (String name)
		{
			try {
				archiver.ExtractFile(name);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void ClearItems ()
		{
			try {
				archiver.ExtractAll();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void RemoveItem (String name)
		{
			try {
				archiver.RemoveItem(name);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void Restart ()
		{
			try {
				archiver.ResetState();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Forwards to OpenArchive.
		/// </summary>
		public virtual   void Stop ()
		{
			try {
				archiver.OpenArchive();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void AddStream (System.IO.Stream stream)
		{
			try {
				archiver.AddStream((NativeStream)stream);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual   void AddStreamFromSource (System.IO.Stream stream)
		{
			try {
				archiver.AddStreamFromSource((NativeStream)stream);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Forwards the name to RemoveEntries.
		/// </summary>
		public virtual   void SetArchiveName (String name)
		{
			try {
				archiver.RemoveEntries(name);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This and the following Notify* methods pass their arguments to the listener unchanged,
		/// and silently drop them when no listener was given.
		/// </summary>
		public virtual   void NotifyItemFlags (int index, bool[] flags)
		{
			if (listener != null) {
				listener.OnItemFlags(index, flags);
			}
		}
		public virtual   void NotifyItemIndex (int index)
		{
			if (listener != null) {
				listener.OnItemIndex(index);
			}
		}
		public virtual   void NotifyItemDetails (String name, int first, int second, String detail, bool[] flags)
		{
			if (listener != null) {
				listener.OnItemDetails(name, first, second, detail, flags);
			}
		}
		public virtual   void NotifyItemNames (String[] names, bool[] flags)
		{
			if (listener != null) {
				listener.OnItemNames(names, flags);
			}
		}
		public virtual   void NotifyDataBlock (byte[] data, String name, long position, int length)
		{
			if (listener != null) {
				listener.OnDataBlock(data, name, position, length);
			}
		}
	}
}
