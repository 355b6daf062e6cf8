namespace Brimerel.MassCalculator
{
    /// <summary>
    /// The sign of the charge; the value cast to int is the factor of the charge.
    /// </summary>
    public enum Polarity
    {
        Positive = 1,
        Negative = -1,
    }
}
