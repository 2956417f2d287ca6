using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MelmeTro.core.j2cs;
namespace Codec {
  /// <summary>
  /// Static helpers that each forward to one framework call. Generic arguments are converted with a
  /// cast through object, so any argument that is not actually a string throws
  /// InvalidCastException, while null passes through as null.
  /// </summary>
  internal sealed class PathHelper {
    #region Constructors and Destructors

    /// <summary>
    /// The type initializer runs once, before the first call to any helper here, so
    /// PacketCodec.Initialize always completes before a helper runs. If it throws, every later use
    /// of this class fails with TypeInitializationException.
    /// </summary>
    static PathHelper() {
      PacketCodec.Initialize();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Delegates to Path.Combine, which throws ArgumentNullException if either part is null. If
    /// childPath is rooted, it replaces basePath, so combining "C:\a" with "D:\b" gives "D:\b",
    /// while combining "C:\a" with "b" gives "C:\a\b".
    /// </summary>
    internal static string CombinePath<TChild, TBase>(TBase basePath, TChild childPath, char keyA, char keyB) where TChild : class where TBase : class {
      return Path.Combine((string)(object)basePath, (string)(object)childPath);
    }
    /// <summary>
    /// Sets the dialog's default file name. Do this before the dialog is shown, because the user's
    /// choice overwrites FileName when it closes.
    /// </summary>
    internal static void SetFileName<TName, TDialog>(TDialog dialog, TName fileName, char keyA, int keyB) where TName : class where TDialog : FileDialog {
      dialog.FileName = (string)(object)fileName;
    }
    /// <summary>
    /// ResourceManager.GetObject returns null when no resource has this name, so callers must
    /// handle a null result.
    /// </summary>
    internal static object GetResourceObject<TManager, TName>(TManager resources, TName name, short keyA, int keyB) where TManager : ResourceManager where TName : class {
      return resources.GetObject((string)(object)name);
    }
    /// <summary>
    /// AppendText adds to the end of the existing content rather than replacing it.
    /// </summary>
    internal static void AppendTextTo<TText, TBox>(TBox textBox, TText text, char keyA, short keyB) where TText : class where TBox : TextBoxBase {
      textBox.AppendText((string)(object)text);
    }
    /// <summary>
    /// Returns the certificate's distinguished subject name as a single string.
    /// </summary>
    internal static string GetCertificateSubject<TCertificate>(TCertificate certificate, int keyA, int keyB) where TCertificate : X509Certificate {
      return certificate.Subject;
    }
    /// <summary>
    /// KeySize is reported in bits.
    /// </summary>
    internal static int GetKeySize<TAlgorithm>(TAlgorithm algorithm, int keyA, short keyB) where TAlgorithm : AsymmetricAlgorithm {
      return algorithm.KeySize;
    }

    #endregion
  }
  /// <summary>
  /// Write takes a slice of the buffer given by offset and count. GetLength is a long, so it can
  /// report sizes beyond int range.
  /// </summary>
  internal interface IByteSink {
    #region Methods

    void Write(byte[] buffer, int offset, int count);

    byte[] ToBytes();

    long GetLength();

    #endregion
  }
  internal interface INameList {
    #region Methods

    string[] GetNames();

    bool IsEmpty();

    #endregion
  }
  /// <summary>
  /// Pairs an indexed WriteLine with Skip, which takes a count.
  /// </summary>
  internal interface ILineWriter {
    #region Methods

    void WriteLine(int index, string text);

    void Skip(int count);

    #endregion
  }
  /// <summary>
  /// Copy-style members take both a source and a target path, while single-path members act on one
  /// location.
  /// </summary>
  internal interface IFileOperations {
    #region Methods

    void Delete(string path);

    void Exists(string path);

    void CopyFile(string source, string target, string options, bool overwrite);

    void CreateDirectory(string path);

    void ReadLine(int index, string path);

    void WriteAllLines(string path, string[] lines);

    void Open(string path);

    void Rename(string path);

    void Move(string path);

    void Append(string path, string text);

    void WriteFile(string source, string target, string options, bool overwrite);

    void Replace(string path, string value);

    #endregion
  }
  /// <summary>
  /// Combines entry reading, MAC calculation and checksums with OpenEntries. Any implementation
  /// must supply all four contracts.
  /// </summary>
  internal interface IFullArchive : IEntryReader, IMacCalculator, IChecksum {
    #region Methods

    BitReader OpenEntries();

    #endregion
  }
  internal interface IEntryProvider {
    #region Methods

    SessionContext GetEntries();

    #endregion
  }
  /// <summary>
  /// ReadEntry returns an IRemoteCatalog, which links the local entry contracts to the remote
  /// catalog members below.
  /// </summary>
  internal interface IEntryReader {
    #region Methods

    IRemoteCatalog ReadEntry();

    #endregion
  }
  /// <summary>
  /// Shares IEntryReader and IChecksum with IFullArchive but takes IDecoder in place of
  /// IMacCalculator.
  /// </summary>
  internal interface IArchiveWriter : IEntryReader, IDecoder, IChecksum {
    #region Methods

    BitReader OpenWriter();

    #endregion
  }
  /// <summary>
  /// Gets its entries through IEntryProvider rather than IEntryReader, and BeginSession returns
  /// Bounds instead of a BitReader.
  /// </summary>
  internal interface IArchiveSession : IDecoder, IChecksum, IEntryProvider {
    #region Methods

    Bounds BeginSession();

    #endregion
  }
  /// <summary>
  /// Shares IMacCalculator, IChecksum and IEntryProvider with other contracts here and adds
  /// NextCursor.
  /// </summary>
  internal interface IArchiveCursor : IMacCalculator, IChecksum, IEntryProvider {
    #region Methods

    BitReader NextCursor();

    #endregion
  }
  internal interface IEntrySelector {
    #region Methods

    BitReader GetLeft();

    #endregion
  }
  /// <summary>
  /// Extends IRemoteReader, so ReadRemote and GetLeft are also available. Each Open member yields
  /// its own BitReader.
  /// </summary>
  internal interface IRemoteArchive : IRemoteReader, IMacCalculator, IChecksum, IEntrySelector {
    #region Methods

    BitReader OpenRemote();

    BitReader OpenLocal();

    BitReader OpenCached();

    BitReader OpenStream();

    BitReader OpenBuffered();

    BitReader OpenMapped();

    #endregion
  }
  internal interface IRemoteReader : IMacCalculator, IChecksum, IEntrySelector {
    #region Methods

    BitReader ReadRemote();

    #endregion
  }
  /// <summary>
  /// Mirrors IRemoteReader but takes IDecoder in place of IMacCalculator.
  /// </summary>
  internal interface IRemoteWriter : IDecoder, IChecksum, IEntrySelector {
    #region Methods

    BitReader WriteRemote();

    #endregion
  }
  internal interface IRemoteCatalog {
    #region Methods

    BitReader ListRemote();

    BitReader FindRemote();

    BitReader GetRemote();

    #endregion
  }
  /// <summary>
  /// IChecksum is shared by most archive and remote contracts in this namespace.
  /// </summary>
  internal interface IChecksum {
    #region Methods

    byte[] ComputeChecksum();

    #endregion
  }
  /// <summary>
  /// Change and complete handlers are registered and removed in separate pairs, so each Add should
  /// be matched by the Remove of the same kind.
  /// </summary>
  internal interface IObservableSource {
    #region Methods

    void AddChangeHandler(EventHandler<EventArgs> handler);

    void RemoveChangeHandler(EventHandler<EventArgs> handler);

    void AddCompleteHandler(EventHandler<EventArgs> handler);

    void RemoveCompleteHandler(EventHandler<EventArgs> handler);

    bool IsOpen();

    bool IsClosed();

    bool IsReadable();

    bool IsWritable();

    #endregion
  }
  internal interface ISizedSource {
    #region Methods

    int GetSize();

    #endregion
  }
  /// <summary>
  /// Transfer and TransferBatch take identical parameter lists. Open and Decode return the
  /// IMacCalculator and IDecoder contracts used by the archive interfaces above.
  /// </summary>
  internal interface IRemoteFileService {
    #region Methods

    void Transfer(string path, int offset, int length, int mode, AlgorithmIdentifier algorithm, ConfigWrapper config, JavaVector items, string name, int flags, string label);

    void Accept(CertificateStore store);

    void Remove(string path);

    ConfigWrapper Store(string path, byte[] data);

    ConfigWrapper Link(string path, string target);

    byte[] ReadBytes(string path);

    AlgorithmIdentifier[] ListFiles(string path);

    /// <summary>
    /// GetHandle and Seek both use nint, so these values are pointer-sized on the running platform.
    /// </summary>
    nint GetHandle();

    int GetStatus();

    string Combine(string first, string second);

    bool Exists(string path);

    string GetName(string path);

    IMacCalculator Open(string path, string mode);

    string Encode(string name, byte[] data);

    IDecoder Decode(string name, byte[] data);

    void Update(string path, string value, string options, int flags);

    void Write(byte[] data, string path, string options, int flags);

    void TransferBatch(string path, int offset, int length, int mode, AlgorithmIdentifier algorithm, ConfigWrapper config, JavaVector items, string name, int flags, string label);

    void WriteBlock(int index, byte[] data, string label);

    void Flush();

    void Seek(nint position);

    string Digest(byte[] data, long start, int flags, int mode, string algorithm);

    #endregion
  }
  internal interface IBlockWriter {
    #region Methods

    void WriteChunk(byte[] buffer, int offset, int count);

    #endregion
  }
  /// <summary>
  /// The two batch writes differ in their last parameter: WriteBatch takes two int values, while
  /// WriteBatchFlagged takes an overwrite flag.
  /// </summary>
  internal interface IBatchWriter {
    #region Methods

    void WriteBatch(byte[] data, string name, string target, string path, int flags, int mode);

    void WriteBatchFlagged(byte[] data, string name, string options, string path, bool overwrite);

    void Copy(string source, int index, string target, int flags);

    void SetLabel(int index, string label);

    void Commit(string path);

    #endregion
  }
}
