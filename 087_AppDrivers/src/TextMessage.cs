/*
 * Defines a sealed message type that passes its numeric code and text unchanged to the MessageBase
 * constructor and adds no state or behavior.
 */
using System.Configuration.Install;
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices;
using Microsoft.VisualBasic.MyServices.Internal;
using App.Drivers;
using System.ServiceProcess;
#pragma warning disable 108

namespace App.Drivers { 
internal sealed class TextMessage : MessageBase
{
  public TextMessage(int code, string text) : base(code, text)
  {
  }
}
}
