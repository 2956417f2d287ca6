/*
 * Adapts any token-store object to IStringSettings by binding its ReadToken, WriteToken,
 * AcquireLock and ReleaseLock methods through reflection once, in the constructor, and invoking
 * them on each call. GetValue, SetValue, SetNumber and Remove map onto those four methods in that
 * order, and each unwraps TargetInvocationException so callers see the store's own exception.
 */
namespace QueryEngine
{
	using System;
	using System.Reflection;
	internal class ReflectionTokenStore : IStringSettings
	{
		public ReflectionTokenStore(object tokenStore)
		{
			if (tokenStore == null)
			{
				throw new ArgumentNullException(ErrorFactory2.x("ITokenStore implementation cannot return null token store", new object[0]));
			}
			this.store = tokenStore;
			// GetMethod with a type array matches public methods with exactly these parameter
			// types, so an overload taking other types is not bound.
			this.readTokenMethod = tokenStore.GetType().GetMethod("ReadToken", new Type[]
			{
				typeof(string)
			});
			this.writeTokenMethod = tokenStore.GetType().GetMethod("WriteToken", new Type[]
			{
				typeof(string),
				typeof(string)
			});
			this.acquireLockMethod = tokenStore.GetType().GetMethod("AcquireLock", new Type[]
			{
				typeof(string),
				typeof(int)
			});
			this.releaseLockMethod = tokenStore.GetType().GetMethod("ReleaseLock", new Type[]
			{
				typeof(string)
			});
			// All four bindings are checked here; if any is missing, construction fails.
			if (this.readTokenMethod == null)
			{
				throw new Exception(ErrorFactory2.x("Cannot bind method with signature ReadToken(string)", new object[0]));
			}
			if (this.writeTokenMethod == null)
			{
				throw new Exception(ErrorFactory2.x("Cannot bind method with signature WriteToken(string, string)", new object[0]));
			}
			if (this.acquireLockMethod == null)
			{
				throw new Exception(ErrorFactory2.x("Cannot bind method with signature AcquireLock(string, int)", new object[0]));
			}
			if (this.releaseLockMethod == null)
			{
				throw new Exception(ErrorFactory2.x("Cannot bind method with signature ReleaseLock(string)", new object[0]));
			}
		}
		public bool Exists(string key)
		{
			// Every key is reported present without asking the store.
			return true;
		}
		public string GetValue(string key)
		{
			string result;
			try
			{
				// The cast needs ReadToken to return a string or null; any other type raises an
				// InvalidCastException, which the catch below does not handle.
				result = (string)this.readTokenMethod.Invoke(this.store, new object[]
				{
					key
				});
			}
			catch (TargetInvocationException ex)
			{
				// Rethrowing the inner exception surfaces the store's own failure rather than the
				// reflection wrapper; when there is no inner exception, the wrapper itself is
				// rethrown.
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
			return result;
		}
		public void SetValue(string key, string value)
		{
			try
			{
				this.writeTokenMethod.Invoke(this.store, new object[]
				{
					key,
					value
				});
			}
			catch (TargetInvocationException ex)
			{
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
		}
		public void SetNumber(string key, int value)
		{
			try
			{
				// The integer value is passed as the second argument of AcquireLock.
				this.acquireLockMethod.Invoke(this.store, new object[]
				{
					key,
					value
				});
			}
			catch (TargetInvocationException ex)
			{
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
		}
		public void Remove(string key)
		{
			try
			{
				this.releaseLockMethod.Invoke(this.store, new object[]
				{
					key
				});
			}
			catch (TargetInvocationException ex)
			{
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
		}
		private object store;
		private MethodInfo readTokenMethod;
		private MethodInfo writeTokenMethod;
		private MethodInfo acquireLockMethod;
		private MethodInfo releaseLockMethod;
	}
}
