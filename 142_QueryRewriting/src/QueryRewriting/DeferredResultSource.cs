/*
 * Wraps one object as a MultipartBody whose result part is a new SyncResult that refers back to
 * this instance.
 */
using System.Data.Odbc;
using System.Security;
using System.Security.Permissions;
using System.Data.Common;
using System.Web;
using System.Net.NetworkInformation;

#pragma warning disable CA1063
#pragma warning disable CS0109

namespace QueryRewriting {	
	#region DeferredResultSource
	internal sealed class DeferredResultSource : MultipartBody {
		/// <summary>
		/// The base constructor gets null as its first argument and the item as its second.
		/// </summary>
		public DeferredResultSource(object item) : base(null, item){
		}

		protected internal override MultipartPart CreateResult() {
			return new SyncResult(false, this);
		}				
	}
	#endregion

}
