/*
 * Provides a single shared message source that other code passes to Messages when formatting text
 * or creating a DetailedException.
 */
using System;
namespace DataProvider{
  internal class ErrorMessages : SettingsBase {
    public static ErrorMessages Instance;
    static ErrorMessages() {
      Instance=new ErrorMessages();
    }
    private ConnectionProperties<string,string> translations=null;
    protected internal ErrorMessages() {
      translations=new ConnectionProperties<string,string>();
    }
    /// <summary>
    /// The translated text replaces the message only when the language equals
    /// Messages.SupportedLanguage and a non-empty translation exists. Otherwise the message comes
    /// back unchanged.
    /// </summary>
    public string GetLocalizedMessage(string language,string message) {
      string result=message;
      if(language.Equals(Messages.SupportedLanguage)){
        string translated=translations.Get(message);
        if(!StringUtil.IsNullOrEmpty(translated)){
          result=translated;
        }
      }
      return result;
    }
    public static string FormatMessage(string message,params object[] args) {
      return Messages.GetMessage(Instance,message,args);
    }
    public static DetailedException CreateError(string code,string message,params object[] args) {
      return Messages.CreateException(Instance,code,message,args);
    }
  }
}
