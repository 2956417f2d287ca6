/*
 * Holds a user type's name, its field names and its field type texts.
 */
namespace rcp240Y {
internal sealed class UserType {
  public string E; 
  public object[] R;
  public object[] O;
}

}
