/*
 * Defines a sealed message type that adds no state of its own and hands its numeric code and text
 * unchanged to the base constructor.
 */
using System;
using System.Configuration.Install;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;

namespace djo160V
{
    internal sealed class CodedMessage : CodedMessageBase
    {
        public CodedMessage(int code, String message) : base(code, message)
        {
        }
    }
}
