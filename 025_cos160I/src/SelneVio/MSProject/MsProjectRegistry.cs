namespace SelneVio.MSProject {
  /// <summary>
  /// The provider's registry of settings that its parts, such as the connection-string builder, read.
  /// </summary>
  internal static class MsProjectRegistry {
    public static readonly MsProjectSettingValues SettingValues = new MsProjectSettingValues();
  }

  /// <summary>Provider settings, read from the host application's appSettings.</summary>
  internal sealed class MsProjectSettingValues {
    /// <summary>The configured value, or null where the host sets none.</summary>
    public string GetValue(string name) {
      return App.Items.ProviderSettings.p.U(name);
    }
  }

  internal static class StringSplitter {
    /// <summary>The trimmed pieces of text between separators; with removeEmpty, empty pieces are dropped.</summary>
    public static string[] Split(string text, bool removeEmpty, string separators) {
      return App.Items.AttributeHelper.A(text, removeEmpty, separators);
    }
  }

  internal static class StringFormatter {
    /// <summary>The message with its {0}-style places filled from args.</summary>
    public static string Format(string message, object[] args) {
      return QueryEngine.ErrorFactory.Format(message, args);
    }
  }
}
