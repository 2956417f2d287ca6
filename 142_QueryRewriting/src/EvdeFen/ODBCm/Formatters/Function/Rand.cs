using System.Linq;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for RAND: returns a value in [0, 1), seeded from the clock or from the argument.
  /// </summary>
  class Rand : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'>
        <input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' />
        <output desc='The random number generated.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns a pseudorandom float value from 0 through 1, exclusive.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {

      // Check Arguments
      string resultString;
      if (args.Length == 0) {
        // A clock-based seed means calls within the same tick repeat the same value.
        resultString = MathUtils.Rand() + "";
      } else {
        int[] intArr = new int[1];
        if (!MathUtils.CheckInt(args[0], intArr)) {
          MathUtils.ThrowIntError("RAND", args[0]);
        }
        // The same seed always gives the same value, because each call builds a new Random.
        resultString = MathUtils.Rand(intArr[0]) + "";
      }
      return resultString;
    }
  }
}
