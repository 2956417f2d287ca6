/*
 * Empty subclass that behaves exactly like TableColumnsOperation and adds nothing.
 */
namespace App.Identity {
  internal class TableColumnsOperationDefault : TableColumnsOperation {

  }

}
