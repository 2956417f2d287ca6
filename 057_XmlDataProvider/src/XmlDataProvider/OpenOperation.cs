/*
 * Opens an XML handle, puts its name under handle and calls CJ. A uri opens in mode 1 for READ or
 * 2 for WRITE. Text opens in mode 3 whatever Mode says. Mode defaults to READ and is upper-cased
 * before the check, so "write" is accepted.
 */
namespace XmlDataProvider {
internal class OpenOperation  : ICommand {
public string GetDescription(){
  return @"";
}
public void Execute(IExecutionContext context){
  string uri= context.Ys("uri");
  string text= context.Ys("text");
  string handle= null;
  string mode= StringHelper.bt(context.Ys("mode"), "READ").ToUpper();
  if (!(mode.Equals("READ") || mode.Equals("WRITE"))) {
    throw new ProviderException("Open", "Open requires Mode to be READ or WRITE");
  }
  if (StringHelper.LJ(uri) && StringHelper.LJ(text)) {
    throw new ProviderException("Open", "URI or Text must be supplied.");
  }

  // The uri wins when both uri and text are given, and the text is then ignored.
  if (!(StringHelper.LJ(uri))) {
    int openMode= 0;
    if (mode.Equals("READ")) {
      openMode= 1;
    } else {
      openMode= 2;
    }
    handle= XmlHandleRegistry.OpenHandle(openMode, context.Ys("uri"), context.Ys("schemafile"), context);
  } else {
    if (!(StringHelper.LJ(text))) {
      handle= XmlHandleRegistry.OpenHandle(3, text, context.Ys("schemafile"), context);
    }
  }
  context.Jf("handle", handle);
  context.CJ();
}

}
}
