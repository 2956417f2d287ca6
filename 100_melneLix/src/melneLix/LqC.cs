/*
 * Holds the XML fragments for the profile operation's namespace prefix, its action and attribute
 * inputs and its output, which Lqv.mb joins into one info element.
 */
namespace melneLix
{
  internal class LqC
  {
    internal static string F = "<ns prefix='profile' name='http://www.melmetro.com/ns?ProfileOps/v1'/>";
    internal static string J = "<input name=action desc='The action to be performed on the profile.' values='get, update, delete, replace' default='get' req='true'/>";
    internal static string K = "<input name=profile:* desc='The profile attribute to be manipulated.'/>";
    internal static string g = "<output name=profile:* desc='The profile as a result of the action.'/>";
  }
}
