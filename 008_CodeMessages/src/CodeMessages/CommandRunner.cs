/*
 * Sets a command string as JsonReader input and reads it at once; the optional ResultSet goes to
 * the base.
 */
using System;

namespace CodeMessages {

  internal class CommandRunner : JsonReader {

    public CommandRunner() : this(null) {
    }

    public CommandRunner(ResultSet resultSet) : base(resultSet) {
    }

    public void Run(String command) {
      this.SetInput(command);
      this.Read();
    }
  }
}
