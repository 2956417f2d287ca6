/*
 * Holds a mutable integer value and limit, both zero until assigned.
 */
namespace App.Events {
              internal sealed class Measurement {
                     public int Value;
                     public int Limit;
              }
}
