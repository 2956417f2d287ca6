/*
 * Empty subclass that behaves exactly like UpdateOperation and adds nothing.
 */
namespace App.Identity {
  internal class UpdateOperationDefault : UpdateOperation {

  }

}
