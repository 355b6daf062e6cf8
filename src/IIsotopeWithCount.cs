namespace Brimerel.MassCalculator
{
    /// <summary>
    /// An atom of a chunk. NominalMass 0 means the most abundant isotope, and a null Count
    /// means 1.
    /// </summary>
    public interface IIsotopeWithCount
    {
        string Atom { get; }

        int NominalMass { get; }

        int? Count { get; }
    }
}
