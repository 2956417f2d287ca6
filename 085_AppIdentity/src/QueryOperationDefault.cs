/*
 * Empty subclass that behaves exactly like QueryOperation and adds no members.
 */
namespace App.Identity {
  internal class QueryOperationDefault : QueryOperation {

  }

}
