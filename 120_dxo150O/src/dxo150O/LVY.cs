/*
 * Holder of twelve string fields, each starting empty, plus one LGA.
 */
namespace dxo150O;

internal sealed class LVY
{
  public string r = "";
  public string v = "";
  public string U = "";
  public string C = "";
  public string s = "";
  public string m = "";
  public string b = "";
  public string a = "";
  public string j = "";
  public string K = "";
  public string g = "";
  public string w = "";
  public LGA W = new LGA();
}
