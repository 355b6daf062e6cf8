namespace Brimerel.MassCalculator
{
    /// <summary>
    /// How a formula is read. Each name also serves as a prefix, as in "peptide:GG".
    /// </summary>
    public enum FormulaDomain
    {
        Chemical,
        Peptide,
        Protein,
        ChemicalWraped,
    }
}
