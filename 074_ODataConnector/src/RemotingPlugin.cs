namespace ODataConnector {
    /// <summary>
    /// Implements the panel that is used to configure Server instances
    /// </summary>
    internal class RemotingPlugin : RemotingPluginBase {
        /// <summary>
        /// Plugin wrapper that forwards every call to one settings control, created once in the
        /// constructor and reused.
        /// </summary>
        private RemotingSettingsControl settingsControl;

        /// <summary>
        /// Default constructor that adds the panel components
        /// </summary>
        public RemotingPlugin()
            : base() {
            settingsControl = new RemotingSettingsControl();
        }

        public string Description {
            get {
                return "";
            }
        }

        /// <summary>
        /// Called when the user is clicking on the Save button of the wizard.
        /// </summary>
        public bool ApplySettings(IRemotingContext context) {
            // Returns false when saving or the service action failed; the control has already
            // shown the error by then.
            return settingsControl.ApplySettings(context);
        }

        /// <summary>
        /// Get the actual WinForms control for this wizard panel
        /// </summary>
        public System.Windows.Forms.Control GetView() {
            return settingsControl;
        }

        /// <summary>
        /// Returns the name of this wizard panel
        /// </summary>
        public string DisplayName() {
            return "Remoting";
        }

        public void AttachHost(IRemotingHost host) {
            settingsControl.AttachHost(host);
        }

        /// <summary>
        /// Must be called before the control loads. Once loaded, OnLoad has already chosen between
        /// showing the message and loading settings.
        /// </summary>
        public void SetMessage(string message) {
            settingsControl.SetUnavailableMessage(message);
        }
    }
}
