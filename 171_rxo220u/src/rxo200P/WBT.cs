/*
 * Holds static descriptor strings: a namespace declaration and input descriptions for the email
 * and password parameters.
 */
namespace rxo200P {
internal class WBT : WH {
    public WBT() {
    }
    public static string e = "<ns prefix='ggl' name='http://www.melmetro.com/ns?GoogleauthOps/v1/' />";
    public static string V = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";
    public static string q = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";
}
}
