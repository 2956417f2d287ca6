/*
 * Empty subclass that behaves exactly like TablesOperation and adds nothing.
 */
namespace App.Identity {
  internal class TablesOperationDefault : TablesOperation {

  }

}
