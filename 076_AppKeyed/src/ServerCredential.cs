/*
 * User name and password pair stored by AddCredential and matched by ValidateCredential.
 */
namespace App.Keyed
{
  internal sealed class ServerCredential
  {

    public string UserName;
    public string Password;

    public ServerCredential()
    {
    }

  }

}
