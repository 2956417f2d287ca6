/*
 * Supplies a sealed aggregate whose implementation is a new CommitDepositImplementation linked
 * back to this aggregate.
 */
using System.Net.Sockets;
using System.Web;
using System.Timers;
using System.Data.SqlTypes;
using System.Data.Odbc;
using System.Security.Cryptography;

namespace fendavel {
  using AggregateBase = RhodarrAggregate;
  internal sealed class CommitAggregate : AggregateBase {
       
    /// <summary>
    /// Passes null as the base's first argument, so only the right operand is supplied.
    /// </summary>
    public CommitAggregate(object rightOperand)
        : base(null,rightOperand){
    }
       
    protected internal override IDleImplementation CreateImplementation(){
		// Each call builds a fresh implementation with a false flag.
		IDleImplementation IDleImplementation = new CommitDepositImplementation(false,this);
		return IDleImplementation;
		}
  }
}
