using System;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// The values that a person may change in an editor.
    /// </summary>
    [Flags]
    public enum Changeable
    {
        None = 0,
        Formula = 1,
        Species = 2,
        Charge = 4,
        Polarity = 8,
        All = Formula | Species | Charge | Polarity,
    }
}
