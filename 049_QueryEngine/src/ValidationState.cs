/*
 * Holds one validation result. Transition never loosens its CacheDecision along the order
 * Supported, Partial, Unsupported. It also carries the error list, per-level error map and
 * annotations that QueryValidator attaches, and each getter returns what was set, or null.
 */
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Management;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal class ValidationState : IMappingSource
	{
		/// <summary>
		/// Starts from the constructor value; only Transition changes it afterwards.
		/// </summary>
		private CacheDecision state;

		private TypedList<object> errors = null;

		private SynchronizedTable<ExecutionLevel, TypedList<object>> errorsByCode = null;

		private SynchronizedTable<object, object> annotations = null;

		public ValidationState(CacheDecision b)
		{
			this.state = b;
		}

		/// <summary>Changes the state unless the current state is more restrictive</summary> 
		public void Transition(CacheDecision b)
		{
			// For example, Partial after Unsupported is ignored, Supported after Partial or
			// Unsupported is ignored, and Unsupported always applies.
			if (b == CacheDecision.Partial && this.state == CacheDecision.Unsupported)
			{
				return;
			}
			if (b == CacheDecision.Supported && (this.state == CacheDecision.Unsupported || this.state == CacheDecision.Partial))
			{
				return;
			}
			this.state = b;
		}

		/// <summary>Validation results for sub-parts</summary> 
		public void SetErrors(TypedList<object> b)
		{
			this.errors = b;
		}

		/// <summary>Validation details for each validation</summary> 
		public void SetErrorsByCode(SynchronizedTable<ExecutionLevel, TypedList<object>> b)
		{
			this.errorsByCode = b;
		}

		/// <summary>Other properties</summary> 
		public void SetAnnotations(SynchronizedTable<object, object> b)
		{
			this.annotations = b;
		}

		public CacheDecision GetKind()
		{
			return this.state;
		}

		public SessionContext GetTarget()
		{
			// No target is ever returned.
			return null;
		}

		public TypedList<object> GetValues()
		{
			return this.errors;
		}

		public SynchronizedTable<ExecutionLevel, TypedList<object>> GetMap()
		{
			return this.errorsByCode;
		}

		public SynchronizedTable<object, object> GetPairs()
		{
			return this.annotations;
		}
	}
}
