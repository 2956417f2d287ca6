/*
 * Wraps the first value store reachable from a connection's transaction chain, so batched commands
 * are checked before being queued and keys are fetched under an adjusted transaction mode. The
 * constructor finds the store and reads the batch option once. Store and StoreWith send each
 * command through a per-text validation cache and then forward it, and Clear2 empties both that
 * cache and the store. GetKeys runs the batch: it may turn the store's read-only flag off around
 * the fetch and begin a transaction afterwards when it did so. On failure it commits and wraps the
 * error, and it counts every attempt.
 */
namespace QueryEngine
{
    using System;
    using System.Runtime.CompilerServices;

    internal class BatchCommitter : IValueStore
    {
        private ConnectionBase connection;
        private IValueStore store;
        private AliasMap<string, string> validatedCommands;
        private bool disableAutoCommit;
        /// <summary>
        /// Starts at 1 and rises by one on every GetKeys call, whether that call succeeds, fails or
        /// finds no store, so after the first call it is 2.
        /// </summary>
        internal int batchCount;

        public BatchCommitter(ConnectionBase a)
        {
            batchCount = 1;
            connection = a;
            validatedCommands = new AliasMap<string, string>();
			try
			{
				// A failure here is rethrown; if no value store is found, store stays null and every
				// call below quietly does nothing or returns empty, zero or null results.
				this.store = FindValueStore(a);
			}
			catch (Exception)
			{
				throw;
			}
			// The option is read only here, so changing it later does not affect this instance.
			disableAutoCommit = connection.HasOption("DisableAutoCommitInBatch", true);
        }

        public void Store(ColumnCheck a)
        {
            var flag = this.store == null;
            if (!flag)
            {
                ValidateOnce(a);
                this.store.Store(a);
            }
        }

        public void StoreWith(ColumnCheck a, ParameterList c)
        {
            var flag = this.store == null;
            if (!flag)
            {
                ValidateOnce(a);
                this.store.StoreWith(a, c);
            }
        }

        public void Clear2()
        {
            validatedCommands.Clear();
            var flag = this.store == null;
            if (!flag)
            {
                this.store.Clear2();
            }
        }

        public int[] GetKeys()
        {
            bool flag = false;
            Exception exception;
            try
            {
                // The switch happens only when the option is set and the store is an active
                // transaction. The flag then records that SetReadOnly(false) was applied, so that
                // finally can undo it.
                if (disableAutoCommit && IsTransactionActive())
                {
                    flag = SetTransactionMode(false);
                }
            }
			catch (Exception exception1)
			{
				exception = exception1;
				// A failure while switching the mode is logged, not thrown, and the fetch still
				// goes ahead with the flag left false.
				connection.LogErrorText(exception.Message, 2);
			}
			int[] numArray;
			try
			{
				numArray = new int[0];
				if (!(store == null))
				{
					numArray = store.GetKeys();
					if (flag)
					{
						connection.BeginTransaction3();
					}
				}
				return numArray;
			}
			catch (Exception exception2)
			{
				exception = exception2;
                // Commits before wrapping the failure. The finally block still runs afterwards and
                // restores read-only mode if it was changed.
                connection.CommitTransaction();
                throw new ConnectionException("Batch", CryptoException.GetMessage(exception), exception);
            }
			finally
			{
				batchCount++;
				if (flag)
				{
					SetTransactionMode(true);
				}
			}
        }

        public int GetValueAt(int a)
        {
			int num;
			if (!(store == null))
			{
				num = store.GetValueAt(a);
			}
			else
			{
				num=0;
			}
			return num;
        }

        public Exception GetError(int a)
        {
			Exception exception;
			if (!(store == null))
			{
				exception = store.GetError(a);
			}
			else
			{
				exception = null;
			}
			return exception;
        }

        public int GetSize()
        {
			int num;
			if (!(store == null))
			{
				num = store.GetSize();
			}
			else
			{
				num=0;
			}
			return num;
        }

		private static IValueStore FindValueStore(ConnectionBase a)
		{
			// Walks from the connection's first transaction through each Begin() result and
			// returns the first one that is also a value store, or null at the end of the chain.
			ITransaction transaction = a.BeginTransaction();
			while (transaction != null)
			{
				if (transaction is IValueStore)
				{
					return (IValueStore)transaction;
				}
				transaction = transaction.Begin();
			}
			return null;
		}

        private bool IsTransactionActive()
        {
            bool flag;
            flag = !(store is ITransaction) ? false : ((ITransaction)store).IsActive();
            return flag;
        }

        private bool SetTransactionMode(bool a)
        {
            bool flag;
            if (store is ITransaction)
            {
                ((ITransaction)store).SetReadOnly(a);
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        private void ValidateOnce(ColumnCheck a)
        {
			// A null command, or one with null text, is forwarded without validation. If Validate
			// throws, the text is not recorded and the store is not called, so the same text is
			// checked again next time.
			if (a != null && (a != null ? a.GetText() : null) != null)
			{
				if (validatedCommands.ContainsKey(a.GetText()))
				{
					return;
				}
				FilterValidator.Validate(a, connection);
				validatedCommands.Put(a.GetText(), "true");
			}
		}
	}

}
