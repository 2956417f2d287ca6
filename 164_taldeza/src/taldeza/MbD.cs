namespace taldeza {
    /// <summary>
    /// Close the http connection of the parn id
    /// </summary>
    internal class MbD : qW {
        public virtual string QS() {
            string info = "<rsb:info desc=\'Close the alive http connections.\'><input name=\'connectionid\' desc=\'The connection id.\' required=\'true\' /></rsb:info>";
            return info;
        }
        
        public virtual void Va(MLN a) {
            Mbv.U(a.OL("connectionid"));
        }
    }
}
