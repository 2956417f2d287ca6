/*
 * Chooses and implements stores for OAuth token data. TokenStoreRouter maps each key to a
 * configured location and lazily asks TokenStoreFactory for a store. The factory returns a shared
 * in-memory store, a registry or cloud store, or a LockFileTokenStore that keeps one file plus a
 * sibling .lock file. For that file store, SetRegistryIntOption waits until the lock is acquired,
 * and ClearRegistryOption deletes the lock file.
 */
using System;
using System.Transactions;

namespace DataProvider
{
  /// <summary>
  /// The key argument is ignored by every member, so all keys share the one file at filePath.
  /// </summary>
  internal sealed class LockFileTokenStore : ITagStore
  {
    private string filePath;
    
    internal LockFileTokenStore (string path) {
      filePath = path;
    }
    
    private string GetLockPath () {
      string lockPath = filePath + ".lock";
      return lockPath;
    }
    
    private void EnsureDirectory () {
      string directory = new PathSeparators (filePath).GetParent ();
      if (!StringUtil.IsNullOrEmpty (directory)) {
        PathSeparators folder = new PathSeparators (directory);
        if (!folder.Exists ()) {
          folder.CreateDirectory ();
        }
      }
    }
    
    public bool IsOAuthKey (string key) {
      return true;
    }
    
    /// <summary>
    /// Returns null when the file does not exist. Otherwise it reads the file through SecureFile
    /// with FileProtectionSettings.Default.
    /// </summary>
    public string ReadPersisted (string key) {
      if (!StringUtil.FileExists (filePath)) {
        return null;
      }
      else {
        return SecureFile.ReadAllTextWithSettings (FileProtectionSettings.Default, filePath, 2);
      }
    }
    
    /// <summary>
    /// Blocks until StringUtil.AcquireFileLock returns a non-empty string, polling every 50 ms. A
    /// lock file last modified more than timeout ms before the call is deleted first; with timeout
    /// 1000 and a lock file touched 5000 ms ago, it is removed before the first wait. While
    /// waiting, a newer change to the lock file restarts the window, and a window that ends without
    /// one deletes the lock file and starts again. The method therefore has no overall time limit.
    /// </summary>
    public void SetRegistryIntOption (string key, int timeout) {
      this.EnsureDirectory ();
      string lockPath = GetLockPath ();
      string acquired = StringUtil.AcquireFileLock (null, filePath);
      long startTime = Clock.CurrentTimeMillis ();
      long deadline = Clock.CurrentTimeMillis () + timeout;
      if (StringUtil.GetLastModified (lockPath) < startTime - timeout) {
        StringUtil.DeleteFile (lockPath);
      }
      while (acquired.Equals ("")) {
        StringUtil.Wait (SyncRoot, 50, true);
        long now = Clock.CurrentTimeMillis ();
        if (StringUtil.GetLastModified (lockPath) > startTime) {
          startTime = now;
          deadline = Clock.CurrentTimeMillis () + timeout;
        }
        else {
          if (now > deadline) {
            StringUtil.DeleteFile (lockPath);
            startTime = now;
            deadline = Clock.CurrentTimeMillis () + timeout;
          }
          else {
            acquired = StringUtil.AcquireFileLock (null, filePath);
          }
        }
      }
    }
    
    public void WritePersisted (string key, string value) {
      this.EnsureDirectory ();
      SecureFile.WriteAllTextUtf8WithSettings (FileProtectionSettings.Default, value, filePath, 2, false);
    }
    
    /// <summary>
    /// Releases the lock by deleting the lock file, whatever the key and whoever acquired it.
    /// </summary>
    public void ClearRegistryOption (string key) {
      string lockPath = GetLockPath ();
      StringUtil.DeleteFile (lockPath);
    }
    
    private static object SyncRoot = new object ();
  }
  
  internal sealed class MemoryTokenStore : ITagStore
  {
    private ConnectionProperties<string, string> values = new ConnectionProperties<string, string> ();
    
    public MemoryTokenStore () {
    }
    
    /// <summary>
    /// All callers passing the same location string share one instance. The second check under
    /// SyncRoot stops two threads from each creating a store for the same location.
    /// </summary>
    public static MemoryTokenStore GetInstance (string location) {
      if (Instances.ContainsKey (location)) {
        return Instances.Get (location);
      }
      else {
        lock (SyncRoot) {
          if (Instances.ContainsKey (location)) {
            return Instances.Get (location);
          }
          MemoryTokenStore store = new MemoryTokenStore ();
          Instances.Set (location, store);
          return store;
        }
      }
    }
    
    public bool IsOAuthKey (string key) {
      return true;
    }
    
    public string ReadPersisted (string key) {
      if (values.ContainsKey (key)) {
        return values.Get (key);
      }
      else {
        return null;
      }
    }
    
    /// <summary>
    /// Locking and clearing do nothing for the in-memory store.
    /// </summary>
    public void SetRegistryIntOption (string key, int timeout) {
    }
    
    public void WritePersisted (string key, string value) {
      this.values.Set (key, value);
    }
    
    public void ClearRegistryOption (string key) {
    }
    
    private static object SyncRoot = new object ();
    private static ConnectionProperties<string, MemoryTokenStore> Instances = new ConnectionProperties<string, MemoryTokenStore> ();
  }
  
  internal class TokenKeyBuilder : IOptionWriter
  {
    private string url;
    
    public void BuildKey (string host, int port, string path, bool secure) {
      SqlBuilder builder = new SqlBuilder ();
      if (secure) {
        builder.Append ("");
      }
      else {
        builder.Append ("");
      }
      
      // url becomes host:port?path, so host db, port 443 and path x give "db:443?x".
      string value = builder.Append (host).Append (":").Append ((object) (port)).Append ("?").Append (path).ToString ();
      url = value;
    }
    
    /// <summary>
    /// Does nothing while url is null or empty. Otherwise it deletes the entry through a new
    /// NativeConnection and clears url, so a second call does nothing.
    /// </summary>
    public void Remove () {
      if (!StringUtil.IsNullOrEmpty (url)) {
        NativeConnection connection = new NativeConnection ();
        connection.Delete (url);
        url = null;
      }
    }
  }
  
  internal sealed class TokenStoreFactory
  {
    public ITagStore CreateStore (IDatabase database, string name, string location) {
      bool inMemory = OAuthTokenManager.UsesNonInteractiveAuth (database) && !StringUtil.ParseBool (database.GetConnectionOption ("ForceStoreOAuthTokens"), false);
      location = StringUtil.Coalesce (location, "");
      if (!inMemory && location.Equals ("")) {
        return null;
      }
      else if (location.StartsWith ("memory://")) {
        return MemoryTokenStore.GetInstance (location);
      }
      else if (inMemory) {
        string memoryLocation = "memory://" + name + "/" + database.GetConnectionOption ("OAuthSettingsLocation").GetHashCode ();
        return MemoryTokenStore.GetInstance (memoryLocation);
      }
      else if (location.StartsWith ("registry://")) {
        return RegistryTokenStore.CreateFromLocation (database, location);
      }
      else if (OAuthAuthenticator2.IsCloudLocation (location)) {
        return OAuthAuthenticator2.CreateAuthenticator (database, location);
      }
      else if (location.StartsWith ("externalToken://")) {
        throw ErrorFactory5.Create ("TokenStoreFactory", "externalToken:// indicates external token store, but none was configured");
      }
      else {
        return new LockFileTokenStore (StringUtil.ResolvePath (location));
      }
    }
  }
  
  internal sealed class TokenStoreRouter : ITagStore
  {
    private IDatabase database;
    private ConnectionProperties<string, string> locations;
    private TokenStoreFactory factory = new TokenStoreFactory ();
    private ConnectionProperties<string, ITagStore> stores = new ConnectionProperties<string, ITagStore> ();
    
    internal TokenStoreRouter (IDatabase database, ConnectionProperties<string, string> locations) {
      this.database = database;
      this.locations = locations;
    }
    
    /// <summary>
    /// A store is created once per key and cached, including a null returned by the factory. Keys
    /// with no configured location return null and are not cached.
    /// </summary>
    private ITagStore GetStore (string key) {
      if (this.stores.ContainsKey (key)) {
        return this.stores.Get (key);
      }
      else {
        lock (SyncRoot) {
          if (this.stores.ContainsKey (key)) {
            return this.stores.Get (key);
          }
          if (!locations.ContainsKey (key)) {
            return null;
          }
          ITagStore store = factory.CreateStore (database, key, locations.Get (key));
          this.stores.Set (key, store);
          return store;
        }
      }
    }
    
    /// <summary>
    /// Only keys with a configured location count. When GetStore returns null, reads yield null and
    /// the other operations do nothing.
    /// </summary>
    public bool IsOAuthKey (string key) {
      return locations.ContainsKey (key);
    }
    
    public string ReadPersisted (string key) {
      ITagStore store = GetStore (key);
      if (store != null) {
        return store.ReadPersisted (key);
      }
      else {
        return null;
      }
    }
    
    public void WritePersisted (string key, string value) {
      ITagStore store = GetStore (key);
      if (store != null) {
        store.WritePersisted (key, value);
      }
    }
    
    public void SetRegistryIntOption (string key, int timeout) {
      ITagStore store = GetStore (key);
      if (store != null) {
        store.SetRegistryIntOption (key, timeout);
      }
    }
    
    public void ClearRegistryOption (string key) {
      ITagStore store = GetStore (key);
      if (store != null) {
        store.ClearRegistryOption (key);
      }
    }
    
    private static object SyncRoot = new object ();
  }
  
}
