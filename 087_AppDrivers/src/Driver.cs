/*
 * Defines a sealed driver whose constructor passes its number and text straight to DriverBase.
 */
namespace App.Drivers
{
    internal sealed class Driver : DriverBase
    {
        public Driver(int number, string text) : base(number, text)
        {
        }
    }
}
