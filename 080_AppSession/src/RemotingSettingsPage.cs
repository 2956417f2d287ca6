/*
 * Adapts RemotingSettingsControl to ConfigPageBase: one control is created with the page, and
 * apply, view, host and load-error calls are forwarded to it.
 */
using System.Windows.Forms;

namespace App.Session
{
    internal class RemotingSettingsPage :  ConfigPageBase    {
        private RemotingSettingsControl control;

        public RemotingSettingsPage()
        {
            control = new RemotingSettingsControl();
        }

        public string PageName
        {
            get
            {
               // Returns an empty name; Caption supplies "Remoting", the same text as the
               // control's GetCaption.
               return "";
            }
        }

        public bool Apply(ApplyContext context)
        {
            return control.ApplySettings(context);
        }

        public Control GetView()
        {
            return control;
        }

        public string Caption()
        {
            return "Remoting";
        }

        public void SetHost(ConfigurationHost host)
        {
            control.SetHost(host);
        }

        public void SetLoadError(string message)
        {
            control.SetLoadError(message);
        }
    }
}
