using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for RADIANS: converts degrees to radians.
  /// </summary>
  class Radians : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'>
        <input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' />
        <output desc='The angle in radians.' xs:type='double'/>
      </rsb:info>
      */
      string attr ="<rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the angle in radians of the angle in degrees.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Extra arguments pass and are never read.
      if (args.Length < 1) {
        throw new FormatterException("RADIANS", "You must set one parameter.");
      }
      // Check Arguments
      double[] doubleArr = new double[1];
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("RADIANS", args[0]);
      }

      // Compute Result
      return MathUtils.ToRadians(doubleArr[0]) + "";
    }
  }
}
