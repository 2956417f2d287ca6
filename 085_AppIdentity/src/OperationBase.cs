/*
 * Base operation type with an empty virtual Execute and a static separator array that all
 * subclasses share.
 */
namespace App.Identity {

  internal class OperationBase {
    internal static char[] SeparatorChars;

    public virtual void Execute(MetadataSession session) {

    }
  }

}
