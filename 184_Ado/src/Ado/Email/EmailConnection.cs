using System;
using System.Data.Common;
namespace Ado.Email{public class DataEventArgs:EventArgs{private int code;private string text;public DataEventArgs(int code,string text){this.code=code;this.text=text;
}}}
