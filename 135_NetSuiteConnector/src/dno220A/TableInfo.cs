/*
 * Holds one table's settings. BRy fills it from record-type, custom-record and custom-list rows
 * and writes each field out as a table schema property.
 */
using System.Windows.Forms;
using dno220A;

namespace dno220A
{
  sealed class TableInfo
  {
    public string s = "";
    public string P = "";
    public string H = "";
    public string J = "";
    public string L = "";
    public string o = "";
    public string g = "";
    public string k = "";
    public string Y = "";
    public string T = "";
    public string W = "";
    public string b = "";
    public string i = "";
    public string V = "";
    public string Q = "";

    public bool M = false;
    public bool j = false;
    public bool F = false;
  }
}
