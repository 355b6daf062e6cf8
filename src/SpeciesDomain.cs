namespace Brimerel.MassCalculator
{
    /// <summary>
    /// How a species is written: "+ Na" (Xcalibur, also called Monomerical) or "[2M + Na]"
    /// (IUPAC).
    /// </summary>
    public enum SpeciesDomain
    {
        Xcalibur,
        IUPAC,
        Monomerical = Xcalibur,
    }
}
