/*
 * Reads _userconnection from the language service's _connection node; when
 * StringUtil.vS(userConnection) is false it emits a success "true" record. CommandHelper.t gets
 * the value only when vS also holds for context.VR("").
 */
namespace CertificateSelector
{
    // Implementation of Connect
    internal class ConnectCommand : CommandHelper, ICommand
    {
		public string Describe()
        {
            string info = null;
            return info;
        }
        public void Execute(CommandContext context)
        {
            // The cast throws InvalidCastException if the object stored under "language.service"
            // is of another type.
            LanguageService languageService = (LanguageService)context.VL("language.service");
            XmlNode connectionNode = languageService.Vo("_connection");
            string userConnection = connectionNode.Ap("_userconnection");
            bool flag = !StringUtil.vS(userConnection);
            if (flag)
            {
                string value = context.VR("");
                flag = StringUtil.vS(value);
                if (flag)
                {
                    CommandHelper.t(userConnection);
                }
                context.MM("success", "true");
                context.VM();
            }
        }
    }
}
