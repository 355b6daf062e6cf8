/*
 * Chunk holding a plain set of atoms with no adduct or loss role; the dictionary constructor keeps
 * only positive counts, and the null IsAdduct makes ApplyChunkToTotal add it with factor +1.
 */
using System.Collections.Generic;

namespace Brimerel.MassCalculator
{
    class Molecule : Chunk
    {
        Molecule(Core core) : base(core) { }

        internal Molecule(Core core, Dictionary<Isotope, int> atomSet) : base(core)
        {
            foreach (var atom in atomSet)
            {
                var iwc = new IsotopeWithCount(atom.Key);
                var count = atom.Value;
                if (count > 0)
                {
                    iwc.Count = count;
                    Items.Add(iwc);
                }
            }
        }

        public override bool? IsAdduct => default;

        public override Chunk Clone()
        {
            var m = new Molecule(Core);
            CopyTo(m);
            return m;
        }
    }
}
