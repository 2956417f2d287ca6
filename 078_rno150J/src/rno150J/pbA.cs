using System.ServiceProcess;

using System.Windows.Forms;

namespace rno150J
{
    internal class pbA : pbC
    {
		private pbJ configControl;

        /// <summary>
        /// Each listener owns one panel, created here and returned by kk for embedding.
        /// </summary>
        public pbA()
        {
            this.configControl = new pbJ();
        }
        #region ConfigurationListener Members

        /// <summary>
        /// Returns the display name of the listener.
        /// </summary>
        public string kM()
        {
            string name = "";
            return name;
        }

        /// <summary>
        /// Applies the listener settings.
        /// </summary>
        public bool kL(pbO conf)
        {
            // Returns false when the panel showed an error during saving or service control.
            bool ok =configControl.Apply(conf);
            return ok;
        }

        /// <summary>
        /// Gets the UserControl that is design for the UI 
        /// </summary>
        public Control kk()
        {
            Control controlUI = this.configControl;
            return controlUI;
        }

        #endregion

		#region ConfigurationListener Members

		/// <summary>
		/// Gets the protocol name
		/// </summary>
		public string kx()
		{
			string nameText = "Remoting";
			return nameText;
		}

		/// <summary>
		/// Sets the owner of the configuration control.
		/// </summary>
		public void kC(pbF a)
		{
			this.configControl.SetOwner(a);
		}

		/// <summary>
		/// Sets the message shown when the listener cannot be configured.
		/// </summary>
		public void kV(string a)
		{
			this.configControl.SetDisabledMessage(a);
		}
		#endregion
	}
}
