/*
 * Chooses a runner by connection type and hands it the same fbM context. Only REST (2) gets one
 * (DNM); every other type does nothing.
 */
namespace jwo230I {
  internal class WorkdayExecutor : bP {
    
    public string PB() {
      return "";
    }

    public void xw(fbM asdfasd) {
      oI connection = WorkdayConnectionUtil.GetConnection(asdfasd);
      bP executor = null;

      int connectionType = WorkdayConnectionUtil.GetConnectionType(connection);

      switch (connectionType) {
      case 2:
          executor = new DNM();
          break;

      default: break;
      }

      if (executor != null) {
        executor.xw(asdfasd);
      }
    }
  }
}
