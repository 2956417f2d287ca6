/*
 * Wraps a cache session and a file path. Each GetMetadata call first deletes the file if it has
 * not been accessed for more than 30 minutes, then stamps its access time with the current time.
 */
using System;
using System.IO;

namespace Archiving {
  internal class MetadataCache2 {
    private CacheSession session;
    private string filePath;

    public MetadataCache2(string filePath) {
      this.filePath = filePath;
    }

    /// <summary>
    /// Releases and reopens the session passed in as an argument, not the stored one. A failed
    /// delete is raised as InvalidOperation, with the exception message as the format argument.
    /// </summary>
    public void RefreshFile(CacheSession session, string path) {
      FileInfo fileInfo = new FileInfo(path);
      // The session is released before the delete and reopened afterwards, also when the delete
      // fails and an error is thrown.
      if (fileInfo.Exists && DateTime.Now.Subtract(fileInfo.LastAccessTime).TotalMinutes > 30.0) {
        if (session != null) {
          session.Release();
        }
        try {
          fileInfo.Delete();
        } catch (Exception ex) {
          object[] array = new object[1];
          array[0] = ex.Message;
          throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "The metadata used for additional design-time integration could not be loaded.", array);
        } finally {
          if (session != null) {
            session.Reopen();
          }
        }
      }
      // A fresh FileInfo is taken so the check sees the state after any delete. Setting the access
      // time restarts the 30-minute window, so a file read more often than every 30 minutes is
      // kept.
      fileInfo = new FileInfo(path);
      if (fileInfo.Exists) {
        fileInfo.LastAccessTime = DateTime.Now;
      }
    }

    public void SetMetadata(CacheSession session) {
      this.session = session;
    }

    public CacheSession GetMetadata() {
      RefreshFile(session, filePath);
      return session;
    }
  }
}
