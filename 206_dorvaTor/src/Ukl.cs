namespace dorvaTor {
  /// <summary>
  /// help resetting pending Http connections if any.
  /// </summary>
  internal class Ukl : FS {
    
    public string Ra () {
			string ret = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";

			return ret;
    }

    public void YG(Ugx item) {
      UkS.c(item.oD("connectionid"));
    }
  }
}
