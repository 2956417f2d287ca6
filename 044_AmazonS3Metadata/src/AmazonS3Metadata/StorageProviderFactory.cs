/*
 * Builds the storage object for a connection's settings from a single shared factory instance
 * created lazily under a lock. CreateStorageWithHandler first checks the kind against the
 * factory's own list of supported kinds. It then asks provider classes in a fixed order whether
 * they list that kind, and builds the first match inside that provider's own chain of wrappers.
 * The result is then wrapped in DelegatingStorage and LoggingStorage and registered with the
 * handler, which closes it on cancellation.
 */
using System;
using System.Security.Permissions;
using System.Threading;
namespace AmazonS3Metadata
{
	internal class StorageProviderFactory
	{
		private StorageProviderFactory()
		{
		}
		public static StorageProviderFactory GetInstance()
		{
			// Double-checked locking: the unlocked read avoids taking the lock after creation, and
			// the second check under the lock stops two threads from both creating an instance.
			bool flag = StorageProviderFactory.instance == null;
			if (flag)
			{
				object obj = StorageProviderFactory.syncRoot;
				bool lockTaken = false;
				try
				{
					// Monitor.Enter with lockTaken and the finally block do what a C# lock
					// statement does; Exit runs only if the lock was taken.
					Monitor.Enter(obj, ref lockTaken);
					flag = (StorageProviderFactory.instance == null);
					if (flag)
					{
						StorageProviderFactory.instance = new StorageProviderFactory();
					}
				}
				finally
				{
					flag = lockTaken;
					if (flag)
					{
						Monitor.Exit(obj);
					}
				}
			}
			return StorageProviderFactory.instance;
		}
		public RequestExecution CreateStorage(ConnectionSettings settings)
		{
			// Each call makes a new HttpResponseHandler, so handlers are not shared between
			// storages.
			return this.CreateStorageWithHandler(settings, new HttpResponseHandler(settings));
		}
		public RequestExecution CreateStorageWithHandler(ConnectionSettings settings, HttpResponseHandler handler)
		{
			ResultKind kind = settings.GetStorageKind();
			RequestExecution storage = null;
			// A kind absent from supportedKinds yields no storage and the exception below, even if
			// some provider lists it.
			bool flag = this.Contains(StorageProviderFactory.supportedKinds, kind);
			if (flag)
			{
				// Providers are tried in this order and the first whose list contains the kind
				// wins, so moving a branch changes which provider serves a kind listed by more
				// than one.
				flag = this.Contains(ObjectStoreProvider.GetSupportedKinds(), kind);
				if (flag)
				{
					// Wrappers read inside-out: the provider is innermost and the first-named
					// wrapper is outermost.
					storage = new CachingStorage(new PathNormalizingStorage(new ObjectStoreProvider(settings, handler), settings), settings);
				}
				else
				{
					flag = this.Contains(BlobStorageProvider.GetCapabilities(), kind);
					if (flag)
					{
						storage = new SynchronizedStorage(new BlobPathStorage(new CachingStorage(new PathNormalizingStorage(new BlobStorageProvider(settings, handler), settings), settings), settings));
					}
					else
					{
						flag = this.Contains(CloudDriveProvider.GetSupportedKinds(), kind);
						if (flag)
						{
							storage = new FolderResolvingStorage(new CloudDriveProvider(settings, handler), settings);
						}
						else
						{
							flag = this.Contains(FtpStorageProvider.SupportedItemTypes(), kind);
							if (flag)
							{
								storage = new PathNormalizingStorage(new FtpStorageProvider(settings, handler), settings);
							}
							else
							{
								flag = this.Contains(WebFolderProvider.GetSupportedKinds(), kind);
								if (flag)
								{
									storage = new SynchronizedStorage(new StreamingStorage(new PathNormalizingStorage(new WebFolderProvider(settings, handler), settings), handler, settings));
								}
								else
								{
									flag = this.Contains(DirectStorageProvider.GetSupportedKinds(), kind);
									if (flag)
									{
										// DirectStorageProvider and SecureFileProvider are
										// returned without any wrapper of their own.
										storage = new DirectStorageProvider(settings, handler);
									}
									else
									{
										flag = this.Contains(FileShareProvider.GetSupportedKinds(), kind);
										if (flag)
										{
											storage = new SynchronizedStorage(new PathNormalizingStorage(new FileShareProvider(settings, handler), settings));
										}
										else
										{
											flag = this.Contains(DataLakeGen1Storage.GetCapabilities(), kind);
											if (flag)
											{
												storage = new PathNormalizingStorage(new DataLakeGen1Storage(settings, handler), settings);
											}
											else
											{
												flag = this.Contains(DataLakeGen2Storage.GetCapabilities(), kind);
												if (flag)
												{
													storage = new FolderResolvingStorage(new DataLakeGen2Storage(settings, handler), settings);
												}
												else
												{
													flag = this.Contains(DriveItemProvider.GetSupportedKinds(), kind);
													if (flag)
													{
														storage = new PathNormalizingStorage(new DriveItemProvider(settings, handler), settings);
													}
													else
													{
														flag = this.Contains(FolderShareProvider.GetSupportedKinds(), kind);
														if (flag)
														{
															storage = new PathNormalizingStorage(new FolderShareProvider(settings, handler), settings);
														}
														else
														{
															flag = this.Contains(SecureFileProvider.GetSupportedKinds(), kind);
															if (flag)
															{
																storage = new SecureFileProvider(settings, handler);
															}
															else
															{
																flag = this.Contains(SyncFolderProvider.GetSupportedKinds(), kind);
																if (flag)
																{
																	storage = new PathNormalizingStorage(new SyncFolderProvider(settings, handler), settings);
																}
																else
																{
																	flag = this.Contains(GCloudStorageProvider.SupportedItemTypes(), kind);
																	if (flag)
																	{
																		// This is the only CachingStorage built with a third
																		// argument, false.
																		storage = new SynchronizedStorage(new CachingStorage(new FolderResolvingStorage(new GCloudStorageProvider(settings, handler), settings), settings, false));
																	}
																	else
																	{
																		flag = this.Contains(DocumentDriveProvider.GetSupportedKinds(), kind);
																		if (flag)
																		{
																			storage = new CachingStorage(new FolderResolvingStorage(new DocumentDriveProvider(settings, handler), settings), settings);
																		}
																		else
																		{
																			flag = this.Contains(AzureFileStorage.GetCapabilities(), kind);
																			if (flag)
																			{
																				storage = new PathNormalizingStorage(new AzureFileStorage(settings, handler), settings);
																			}
																			else
																			{
																				flag = this.Contains(RecordStoreProvider.GetSupportedKinds(), kind);
																				if (flag)
																				{
																					storage = new FolderResolvingStorage(new RecordStoreProvider(settings, handler), settings);
																				}
																				else
																				{
																					flag = this.Contains(ContentStoreProvider.GetSupportedKinds(), kind);
																					if (flag)
																					{
																						storage = new PathNormalizingStorage(new ContentStoreProvider(settings, handler), settings);
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			flag = (storage == null);
			if (flag)
			{
				// Reached when the kind passed the first check but no provider list contains it.
				throw new FlattenException("500", "The selected storage source is not supported!");
			}
			// Every storage gets the same outer pair whatever its provider; SetStorage must follow
			// so that cancellation in ProcessData has a storage to close.
			storage = new LoggingStorage(new DelegatingStorage(storage, settings, handler), handler);
			handler.SetStorage(storage);
			return storage;
		}
		/// <summary>
		/// Linear scan; an empty array returns false.
		/// </summary>
		private bool Contains(ResultKind[] kinds, ResultKind kind)
		{
			ResultKind[] array = kinds;
			for (int i = 0; i < array.Length; i++)
			{
				ResultKind candidate = array[i];
				bool flag = kind == candidate;
				if (flag)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Lists 26 kinds; adding a kind to a provider's list has no effect until it is also added
		/// here.
		/// </summary>
		private static ResultKind[] supportedKinds = new ResultKind[]
		{
			ResultKind.Https,
			ResultKind.AzureBlob,
			ResultKind.AzureFile,
			ResultKind.Dropbox,
			ResultKind.GoogleDrive,
			ResultKind.OneDrive,
			ResultKind.AmazonS3,
			ResultKind.Http,
			ResultKind.Ftp,
			ResultKind.Ftps,
			ResultKind.Sftp,
			ResultKind.Smb,
			ResultKind.Unc,
			ResultKind.LocalFile,
			ResultKind.AzureDataLakeGen2Blob,
			ResultKind.AzureDataLakeGen2Dfs,
			ResultKind.AzureDataLakeGen1,
			ResultKind.Stream,
			ResultKind.Box,
			ResultKind.Wasabi,
			ResultKind.GoogleCloudStorage,
			ResultKind.DigitalOceanSpaces,
			ResultKind.SharePoint,
			ResultKind.IbmCloudObjectStorage,
			ResultKind.WebHdfs,
			ResultKind.WebHdfsSecure
		};
		/// <summary>
		/// Volatile, so the unlocked read in GetInstance sees the instance once another thread has
		/// published it.
		/// </summary>
		private static volatile StorageProviderFactory instance = null;
		private static object syncRoot = new object();
	}
}
