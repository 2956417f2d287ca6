/*
 * Creates a bucket, optionally a scope and collection inside it, then a primary index over the
 * result, and records which objects it actually created so S can undo them. L runs the steps in
 * order. All steps share one options object, and each step overwrites the keys it needs before
 * handing it to connection.xt. The index step goes through dOr's ManageIndices branch. A create
 * that fails with "already exists" is tolerated but leaves its created flag false, so S never
 * drops something that was there before; S therefore belongs after L.
 */
using System;

namespace galdavo
{
	internal sealed class dOE
	{
		private ISW connection;

		private dJu options;

		private bool ifNotExists;

		private string bucketName;

		private string scopeName;

		private string collectionName;

		/// <summary>
		/// Set only by the bucket-only constructor. Together with ifNotExists it decides whether an
		/// existing primary index counts as success.
		/// </summary>
		private bool existingAllowed;

		private bool createdBucket;

		private bool createdScope;

		private bool createdCollection;

		public dOE(ISW connection, dJu options, string bucketName, string scopeName, string collectionName, bool ifNotExists)
		{
			this.connection = connection;
			this.options = options;
			this.bucketName = bucketName;
			this.scopeName = scopeName;
			this.collectionName = collectionName;
			this.ifNotExists = ifNotExists;
		}

		/// <summary>
		/// Bucket-only form: scopeName and collectionName stay null, so L skips the scope and
		/// collection steps and the index covers the bucket alone.
		/// </summary>
		public dOE(ISW connection, dJu options, string bucketName, bool existingAllowed, bool ifNotExists)
		{
			this.connection = connection;
			this.options = options;
			this.bucketName = bucketName;
			scopeName = null;
			collectionName = null;
			this.existingAllowed = existingAllowed;
			this.ifNotExists = ifNotExists;
		}

		private void CreateBucket()
		{
			try
			{
				options.lr("name", bucketName);
				options.lr("authType", "NONE");
				options.lr("bucketType", "couchbase");
				options.lr("ramQuotaMB", options.WG("CreateTableRamQuota"));
				connection.xt(new dEc(), options);
				createdBucket = true;
			}
			catch (Fm ex)
			{
				string message = xF.Pi(ex);
				// Any other failure propagates. An "already exists" failure returns normally
				// without setting createdBucket; the scope and collection steps follow the same
				// rule.
				bool flag = message.Contains("already exists");
				if (!flag)
				{
					throw;
				}
			}
		}

		private void DropBucket()
		{
			options.lr("name", bucketName);
			connection.xt(new dEq(), options);
		}

		private void CreateScope()
		{
			try
			{
				options.lr("bucket", bucketName);
				options.lr("name", scopeName);
				connection.xt(new dET(), options);
				createdScope = true;
			}
			catch (Fm ex)
			{
				string message = xF.Pi(ex);
				bool flag = message.Contains("already exists");
				if (!flag)
				{
					throw;
				}
			}
		}

		private void DropScope()
		{
			options.lr("bucket", bucketName);
			options.lr("name", scopeName);
			connection.xt(new dEl(), options);
		}

		private void CreateCollection()
		{
			try
			{
				options.lr("bucket", bucketName);
				options.lr("scope", scopeName);
				options.lr("name", collectionName);
				connection.xt(new dEE(), options);
				createdCollection = true;
			}
			catch (Fm ex)
			{
				string message = xF.Pi(ex);
				bool flag = message.Contains("already exists");
				if (!flag)
				{
					throw;
				}
			}
		}

		private void DropCollection()
		{
			options.lr("bucket", bucketName);
			options.lr("scope", scopeName);
			options.lr("name", collectionName);
			connection.xt(new dEr(), options);
		}

		private void CreatePrimaryIndex()
		{
			options.lr("operationname", "ManageIndices");
			options.lr("BucketName", bucketName);
			bool flag = scopeName != null;
			if (flag)
			{
				options.lr("ScopeName", scopeName);
			}
			flag = collectionName != null;
			if (flag)
			{
				options.lr("CollectionName", collectionName);
			}
			options.lr("Action", "create");
			options.lr("IsPrimary", "true");
			options.lr("name", "");
			// With a delay of 5000 the loop makes at most five attempts with four sleeps between
			// them, 20000 ms of waiting in all.
			int delay = xF.NG(options.WG("CreateTableSynchronizeDelay"), 5000);
			int retries = 5;
			int i;
			for (i = 0; i < retries; i++)
			{
				try
				{
					connection.xt(new dOr(), options);
				}
				catch (Fm ex)
				{
					// Failures on the first four attempts only sleep and retry, whatever their
					// text; the message is read only after the fifth attempt fails.
					flag = i >= retries - 1;
					if (!flag)
					{
						System.Threading.Thread.Sleep(delay);
						continue;
					}
					string message = xF.Pi(ex);
					flag = (ifNotExists || existingAllowed) && message.Contains("already exists");
					if (flag)
					{
						return;
					}
					// On the last attempt a missing keyspace ends the loop, which then falls
					// through to the synchronize error below instead of rethrowing.
					flag = message.Contains("Keyspace not found in CB datastore");
					if (!flag)
					{
						throw;
					}
					continue;
				}
				return;
			}
			string keyspace = dOu.Q(bucketName) + ((scopeName == null) ? "" : ("." + dOu.Q(scopeName))) + ((collectionName == null) ? "" : ("." + dOu.Q(collectionName)));
			throw new Fm("Couchbase", "Could not create index for " + keyspace + ". Indexer did not synchronize bucket within retry interval.");
		}

		/// <summary>
		/// The scope must exist before the collection, and the keyspace before its index. A failing
		/// step stops the rest and propagates, and the flags show what was built.
		/// </summary>
		public void L()
		{
			CreateBucket();
			bool flag = collectionName != null;
			if (flag)
			{
				CreateScope();
				CreateCollection();
			}
			CreatePrimaryIndex();
		}

		/// <summary>
		/// Drops only the outermost object this instance created, since dropping a bucket also
		/// removes its scopes and collections. Example: the bucket pre-existed and the scope was
		/// created, so only DropScope runs. Any Fm from the drop is swallowed.
		/// </summary>
		public void S()
		{
			bool flag = collectionName != null;
			try
			{
				if (flag)
				{
					flag = createdBucket;
					if (flag)
					{
						DropBucket();
					}
					else
					{
						flag = createdScope;
						if (flag)
						{
							DropScope();
						}
						else
						{
							flag = createdCollection;
							if (flag)
							{
								DropCollection();
							}
						}
					}
				}
				else
				{
					flag = createdBucket;
					if (flag)
					{
						DropBucket();
					}
				}
			}
			catch (Fm)
			{
			}
		}
	}
}
