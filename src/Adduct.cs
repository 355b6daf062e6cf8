/*
 * Chunk whose IsAdduct is always true, so its signed content starts with "+ ". Clone copies the
 * multiplier and items into a new Adduct on the same Core.
 */
namespace Brimerel.MassCalculator
{
    internal class Adduct : Chunk
    {
        internal Adduct(Core core)
            : base(core)
        {
        }

        public override bool? IsAdduct
        {
            get { return true; }
        }

        public override Chunk Clone()
        {
            Adduct target = new Adduct(Core);
            CopyTo(target);
            return target;
        }
    }
}
