/*
 * Holds one process-wide table of elements keyed by their chemical symbols and exposes it through
 * the generic dictionary interface as a read-only view. The table is a single static dictionary.
 * The first instance constructed fills it while holding a lock, and every later instance reads the
 * same entries, so instances have no state of their own. Lookups, membership checks and
 * enumeration all go to that dictionary, which compares keys case-insensitively. Every member that
 * would change the table throws InvalidOperationException, so after initialization the contents
 * can only be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.MassCalculator.CommonCore
{
    /// <summary>
    /// Derived from the Dictionary class, the Elements provides access 
    /// to the elements by symbol
    /// </summary>
    class Elements : IDictionary<string, Element>
    {
        /// <summary>
        /// Shared by every instance and filled once. The OrdinalIgnoreCase comparer treats "Fe",
        /// "FE" and "fe" as the same key, so a lookup cannot tell the symbol "Co" from the string
        /// "CO". Every Add in InitializeDictionary also goes through this comparer, so adding a
        /// symbol that differs from an existing one only in case would throw ArgumentException
        /// during initialization.
        /// </summary>
        private static Dictionary<string, Element> m_content =
            new Dictionary<string, Element>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Constructor that initializes content of the internal dictionary
        /// </summary>
        internal Elements()
        {
            // The dictionary itself is the lock object. If two threads construct instances at the
            // same moment, only one runs InitializeDictionary; the other waits here and then finds
            // the table already filled.
            lock (m_content)
            {
                // The Count check limits filling to one time per process, and every later
                // constructor skips it. If InitializeDictionary threw partway through, Count would
                // already be nonzero, so no later constructor would retry and the table would stay
                // partly filled.
                if (m_content.Count == 0)
                {
                    // Runs while the lock is held. InitializeDictionary takes no lock of its own,
                    // so calling it from anywhere else would skip this guard, and its Add calls
                    // would throw ArgumentException on the keys that already exist.
                    InitializeDictionary();
                }
            }
        }
        #region Private methods

        /// <summary>
        /// Initializes internal values with the elements
        /// </summary>
        private void InitializeDictionary()
        {
            // Each entry passes the Element constructor two integers, an array of decimal values
            // and the symbol again; in every entry, the last argument matches the dictionary key.
            // In several arrays, 0.00M entries sit between nonzero values, so a value's position
            // matters: inserting or removing one value shifts every value after it.
            m_content.Add("B", new Element(11, 10, new decimal[] {
                10.012937M, 11.009305M }, "B"));
            // Decimal keeps the scale of each literal, so 12M holds no fractional digits while the
            // other values keep theirs. 12M and 12.000M compare equal but format differently when
            // printed.
            m_content.Add("C", new Element(12, 12, new decimal[] {
                12M, 13.003354835M, 14.003242M }, "C"));
            // D and T are separate keys, yet their single values also appear inside the H array
            // (2.0141017781 and 3.0160495). The same numbers are stored in two places, and
            // changing one copy leaves the other as it was.
            m_content.Add("D", new Element(2, 2, new decimal[] {
                2.0141017781M }, "D"));
            m_content.Add("F", new Element(19, 19, new decimal[] {
                18.998403163M }, "F"));
            m_content.Add("H", new Element(1, 1, new decimal[] {
                1.0078250322M, 2.0141017781M, 3.0160495M }, "H"));
            // The first array here with a 0.00M slot; it sits between the two nonzero values, so
            // this array has three entries, not two.
            m_content.Add("I", new Element(127, 125, new decimal[] {
                124.904624M, 0.00M, 126.90447M }, "I"));
            m_content.Add("K", new Element(39, 39, new decimal[] {
                38.96370649M, 39.9639982M, 40.96182526M }, "K"));
            m_content.Add("N", new Element(14, 14, new decimal[] {
                14.003074004M, 15.000108899M }, "N"));
            m_content.Add("O", new Element(16, 16, new decimal[] {
                15.99491462M, 16.999131757M, 17.999159613M }, "O"));
            m_content.Add("P", new Element(31, 31, new decimal[] {
                30.973761998M, 31.9739072M }, "P"));
            m_content.Add("S", new Element(32, 32, new decimal[] {
                31.972071174M, 32.97145891M, 33.967867M, 0.00M, 35.967081M }, "S"));
            m_content.Add("T", new Element(3, 3, new decimal[] {
                3.0160495M }, "T"));
            m_content.Add("U", new Element(238, 233, new decimal[] {
                233.03964M, 234.04095M, 235.04393M, 236.045562M, 0.00M, 238.05079M }, "U"));
            m_content.Add("V", new Element(51, 50, new decimal[] {
                49.947156M, 50.943957M }, "V"));
            // The initializer continues on the next line; the line break has no effect, and the
            // array holds seven entries, two of them 0.00M.
            m_content.Add("W", new Element(184, 180, new decimal[] {
                179.94671M, 0.00M, 181.948204M, 182.950223M,
183.950931M, 0.00M, 185.95436M}, "W"));
            m_content.Add("Y", new Element(89, 89, new decimal[] {
                88.90584M }, "Y"));
            // From here on, the keys are two-letter symbols in alphabetical order, just as the
            // single-letter keys above are. Lookups do not depend on the order of the Add calls.
            m_content.Add("Ac", new Element(227, 227, new decimal[] {
                227.027750M, 228.031015M }, "Ac"));
            m_content.Add("Ag", new Element(107, 107, new decimal[] {
                106.90509M, 0.00M, 108.904755M }, "Ag"));
            m_content.Add("Al", new Element(27, 27, new decimal[] {
                26.9815385M }, "Al"));
            m_content.Add("Am", new Element(243, 241, new decimal[] {
                241.056823M, 0.00M, 243.061375M }, "Am"));
            // A trailing comma after the last value is legal in a C# array initializer and adds no
            // entry, so this array has five entries: 35.9675451, 0, 37.962732, 0 and 39.96238312.
            m_content.Add("Ar", new Element(40, 36, new decimal[] {
                35.9675451M, 0.00M, 37.962732M, 0.00M, 39.96238312M, }, "Ar"));
            m_content.Add("As", new Element(75, 75, new decimal[] {
                74.921595M }, "As"));
            m_content.Add("At", new Element(211, 210, new decimal[] {
                209.987126M, 210.987469M }, "At"));
            m_content.Add("Au", new Element(197, 197, new decimal[] {
                196.966569M }, "Au"));
            // A nine-entry array split over two lines, with 0.00M in the second and fourth slots.
            m_content.Add("Ba", new Element(138, 130, new decimal[] {
                129.90632M, 0.00M, 131.905061M, 0.00M, 133.904508M, 134.905688M,
135.904576M, 136.905827M, 137.905247M}, "Ba"));
            m_content.Add("Be", new Element(9, 9, new decimal[] {
                9.0121831M }, "Be"));
            m_content.Add("Bh", new Element(264, 264, new decimal[] {
                264.12473M }, "Bh"));
            m_content.Add("Bi", new Element(209, 209, new decimal[] {
                208.98040M }, "Bi"));
            m_content.Add("Bk", new Element(249, 247, new decimal[] {
                247.07030M, 0.00M, 249.07498M }, "Bk"));
            m_content.Add("Br", new Element(79, 79, new decimal[] {
                78.918338M, 0.00M, 80.916290M }, "Br"));
            m_content.Add("Ca", new Element(40, 40, new decimal[] {
                39.9625909M, 0.00M, 41.958618M, 42.958766M, 43.955482M, 0.00M,
                45.95369M, 0.00M, 47.9525228M}, "Ca"));
            // Eleven entries with three 0.00M slots; keeping the zeros in place preserves the
            // positions of the later values, such as 115.904763M in the last slot.
            m_content.Add("Cd", new Element(114, 106, new decimal[] {
                105.906460M, 0.00M, 107.904183M, 0.00M,
                109.903007M, 110.904183M, 111.902763M,
                112.904404M, 113.903365M, 0.00M, 115.904763M }, "Cd"));
            m_content.Add("Ce", new Element(140, 136, new decimal[] {
                135.907129M, 0.00M, 137.90599M, 0.00M, 139.90544M, 
                0.00M, 141.90925M }, "Ce"));
            m_content.Add("Cf", new Element(249, 249, new decimal[] {
                249.074844M, 250.0764M, 251.079580M, 252.081621M }, "Cf"));
            m_content.Add("Cl", new Element(35, 35, new decimal[] {
                34.9688527M, 0.00M, 36.9659026M }, "Cl"));
            m_content.Add("Cm", new Element(243, 243, new decimal[] {
                243.061382M, 244.062746M, 245.058830M, 
                246.067218M, 247.070347M, 248.072343M }, "Cm"));
            m_content.Add("Co", new Element(59, 59, new decimal[] {
                58.933194M }, "Co"));
            m_content.Add("Cr", new Element(52, 50, new decimal[] {
                49.946042M, 0.00M, 51.940506M, 52.940648M, 53.938879M }, "Cr"));
            m_content.Add("Cs", new Element(133, 133, new decimal[] {
                132.90545196M }, "Cs"));
            m_content.Add("Cu", new Element(63, 63, new decimal[] {
                62.929598M, 0.00M, 64.927790M }, "Cu"));
            m_content.Add("Db", new Element(262, 262, new decimal[] {
                262.11415M }, "Db"));
            m_content.Add("Dy", new Element(164, 156, new decimal[] {
                155.92428M, 0.00M, 157.92442M, 0.00M,
                159.92520M, 160.92694M, 161.92681M,
                162.92874M, 163.92918M }, "Dy"));
            m_content.Add("Er", new Element(166, 162, new decimal[] {
                161.92879M, 0.00M, 163.92921M, 0.00M, 165.93030M,
                166.93205M, 167.93238M, 0.00M, 169.93547M }, "Er"));
            m_content.Add("Es", new Element(252, 252, new decimal[] {
                252.08297M }, "Es"));
            m_content.Add("Eu", new Element(153, 151, new decimal[] {
                150.91986M, 0.00M, 152.92124M }, "Eu"));
            m_content.Add("Fe", new Element(56, 54, new decimal[] {
                53.939609M, 0.00M, 55.934936M, 56.935393M, 57.933274M }, "Fe"));
            m_content.Add("Fm", new Element(257, 257, new decimal[] {
                257.095099M }, "Fm"));
            m_content.Add("Fr", new Element(223, 221, new decimal[] {
                221.014255M, 0.00M, 223.019733M }, "Fr"));
            m_content.Add("Ga", new Element(69, 69, new decimal[] {
                68.925574M, 0.00M, 70.924703M }, "Ga"));
            m_content.Add("Gd", new Element(158, 152, new decimal[] {
                151.91980M, 0.00M, 153.92087M,
                154.92263M, 155.92213M, 156.92397M, 
                157.92411M, 0.00M, 159.92706M }, "Gd"));
            m_content.Add("Ge", new Element(74, 70, new decimal[] {
                69.924249M, 0.00M, 71.9220758M,
                72.9234590M, 73.92117776M, 0.00M, 75.9214027M }, "Ge"));
            m_content.Add("He", new Element(4, 3, new decimal[] {
                3.01602932M, 4.0026032541M }, "He"));
            m_content.Add("Hf", new Element(180, 174, new decimal[] {
                173.94005M, 0.00M, 175.94141M, 176.94323M,
                177.94371M, 178.94582M, 179.94656M }, "Hf"));
            m_content.Add("Hg", new Element(202, 196, new decimal[] {
                195.96583M, 0.00M, 197.966769M, 198.968281M,
                199.968327M, 200.970303M, 201.970643M, 0.00M,
                203.973494M}, "Hg"));
            m_content.Add("Ho", new Element(165, 165, new decimal[] {
                164.93033M }, "Ho"));
            m_content.Add("Hs", new Element(269, 269, new decimal[] {
                269.13411M }, "Hs"));
            m_content.Add("In", new Element(115, 113, new decimal[] {
                112.904062M, 0.00M, 114.90387878M }, "In"));
            m_content.Add("Ir", new Element(193, 191, new decimal[] {
                190.96059M, 0.00M, 192.96292M }, "Ir"));
            m_content.Add("Kr", new Element(84, 78, new decimal[] {
                77.920365M, 0.00M, 79.916378M, 0.00M, 81.913483M,
                82.914127M, 83.91149773M, 0.00M, 85.91061063M }, "Kr"));
            m_content.Add("La", new Element(139, 138, new decimal[] {
                137.90712M, 138.90636M }, "La"));
            m_content.Add("Li", new Element(7, 6, new decimal[] {
                6.015122887M, 7.01600344M }, "Li"));
            m_content.Add("Lr", new Element(262, 262, new decimal[] {
                262.10969M }, "Lr"));
            m_content.Add("Lu", new Element(175, 175, new decimal[] {
                174.94078M,  175.94269M}, "Lu"));
            m_content.Add("Md", new Element(258, 256, new decimal[] {
                256.09405M, 0.00M, 258.098425M }, "Md"));
            m_content.Add("Mg", new Element(24, 24, new decimal[] {
                23.98504170M, 24.9858370M, 25.9825930M }, "Mg"));
            m_content.Add("Mn", new Element(55, 55, new decimal[] {
                54.938044M }, "Mn"));
            m_content.Add("Mo", new Element(98, 92, new decimal[] {
                91.906808M, 0.00M, 93.905085M, 94.905839M, 95.904676M, 
                96.906018M, 97.905405M, 0.00M, 99.907472M }, "Mo"));
            m_content.Add("Mt", new Element(268, 268, new decimal[] {
                268.13882M }, "Mt"));
            m_content.Add("Na", new Element(23, 23, new decimal[] {
                22.98976928M }, "Na"));
            m_content.Add("Nb", new Element(93, 93, new decimal[] {
                92.90637M }, "Nb"));
            m_content.Add("Nd", new Element(142, 142, new decimal[] {
                141.90773M, 142.90982M, 143.91009M, 144.91258M,
                145.91312M, 0.00M, 147.91690M, 0.00M, 149.92090M }, "Nd"));
            m_content.Add("Ne", new Element(20, 20, new decimal[] {
                19.99244018M, 20.9938467M, 21.9913851M }, "Ne"));
            m_content.Add("Ni", new Element(58, 58, new decimal[] {
                57.935342M, 0.00M, 59.930786M, 60.931056M,
                61.928345M, 0.00M, 63.927967M}, "Ni"));
            m_content.Add("No", new Element(259, 259, new decimal[] {
                259.10102M }, "No"));
            m_content.Add("Np", new Element(239, 237, new decimal[] {
                237.048167M, 0.00M, 239.052931M }, "Np"));
            m_content.Add("Os", new Element(192, 184, new decimal[] {
                183.952489M, 0.00M, 185.95384M, 186.95575M,
                187.95584M, 188.95814M, 189.95844M, 0.00M, 191.96148M}, "Os"));
            m_content.Add("Pa", new Element(231, 231, new decimal[] {
                231.03588M }, "Pa"));
            m_content.Add("Pb", new Element(208, 204, new decimal[] {
                203.973044M, 0.00M, 205.974466M, 206.975897M,
                207.976653M}, "Pb"));
            m_content.Add("Pd", new Element(106, 102, new decimal[] {
                101.90560M, 0.00M, 103.904031M, 104.905080M,
                105.903480M, 0.00M, 107.903892M, 0.00M,
                109.905172M }, "Pd"));
            m_content.Add("Pm", new Element(147, 145, new decimal[] {
                144.91276M, 145.914708M, 146.915135M, 0.00M, 148.918332M, 0.00M, 150.921203M }, "Pm"));
            // This array has a run of four consecutive 0.00M entries. It holds ten entries, of
            // which five are nonzero: 208.982416, 209.982857, 210.986627, 216.001889 and 218.0089.
            m_content.Add("Po", new Element(210, 209, new decimal[] {
                208.982416M, 209.982857M, 210.986627M, 0.00M, 0.00M, 0.00M, 0.00M, 216.001889M, 0.00M, 218.0089M}, "Po"));
            m_content.Add("Pr", new Element(141, 141, new decimal[] {
                140.907648M }, "Pr"));
            m_content.Add("Pt", new Element(195, 190, new decimal[] {
                189.95993M, 0.00M, 191.961035M, 0.00M, 193.962664M,
                194.964774M, 195.964935M, 0.00M, 197.967876M }, "Pt"));
            m_content.Add("Pu", new Element(238, 238, new decimal[] {
                238.049553M, 239.052157M, 240.053808M, 241.056845M, 242.058737M,
                0.00M, 244.064199M}, "Pu"));
            m_content.Add("Ra", new Element(223, 223, new decimal[] {
                223.018501M, 224.020186M, 0.00M, 226.025402M, 0.00M, 228.031064M }, "Ra"));
            m_content.Add("Rb", new Element(85, 85, new decimal[] {
                84.91178974M, 0.00M, 86.90918053M }, "Rb"));
            m_content.Add("Re", new Element(187, 185, new decimal[] {
                184.952955M, 0.00M, 186.95575M }, "Re"));
            m_content.Add("Rf", new Element(261, 261, new decimal[] {
                261.10875M }, "Rf"));
            m_content.Add("Rh", new Element(103, 103, new decimal[] {
                102.90550M }, "Rh"));
            // Seven 0.00M entries follow the first value, so this array holds twelve entries and
            // only four nonzero masses, the last being 222.017570M in the final slot.
            m_content.Add("Rn", new Element(222, 211, new decimal[] {
                210.990585M, 0.00M, 0.00M, 0.00M, 0.00M, 0.00M, 0.00M, 0.00M,
                219.009479M, 220.011368M, 0.00M, 222.017570M }, "Rn"));
            m_content.Add("Ru", new Element(102, 96, new decimal[] {
                95.907590M, 0.00M, 97.90529M, 98.905934M, 99.904214M,
                100.905577M, 101.904344M, 0.00M, 103.90543M }, "Ru"));
            m_content.Add("Sb", new Element(121, 121, new decimal[] {
                120.90381M, 0.00M, 122.90421M }, "Sb"));
            m_content.Add("Sc", new Element(45, 45, new decimal[] {
                44.955908M }, "Sc"));
            m_content.Add("Se", new Element(80, 74, new decimal[] {
                73.9224759M, 0.00M, 75.9192137M, 76.9199142M,
                77.917309M, 0.00M, 79.916522M, 0.00M,
                81.916700M }, "Se"));
            m_content.Add("Sg", new Element(266, 266, new decimal[] {
                266.12193M }, "Sg"));
            m_content.Add("Si", new Element(28, 28, new decimal[] {
                27.976926535M, 28.976494665M, 29.9737701M }, "Si"));
            // Two 0.00M entries in a row follow the first value, so 146.91490M sits in the fourth
            // slot, not the second.
            m_content.Add("Sm", new Element(152, 144, new decimal[] {
                143.91201M, 0.00M, 0.00M, 146.91490M,
                147.91483M, 148.91717M, 149.91728M, 0.00M, 151.91974M, 0.00M, 153.92222M }, "Sm"));
            m_content.Add("Sn", new Element(120, 112, new decimal[] {
                111.904824M, 0.00M, 113.902783M, 114.9033447M,
                115.901743M, 116.902954M, 117.901607M, 118.903311M,
                119.902202M, 0.00M, 121.90344M, 0.00M, 123.905277M }, "Sn"));
            m_content.Add("Sr", new Element(88, 84, new decimal[] {
                83.913419M, 0.00M, 85.909261M, 86.908878M,
                87.905613M }, "Sr"));
            m_content.Add("Ta", new Element(181, 180, new decimal[] {
                179.94746M, 180.94800M }, "Ta"));
            m_content.Add("Tb", new Element(159, 159, new decimal[] {
                158.92535M }, "Tb"));
            m_content.Add("Tc", new Element(99, 97, new decimal[] {
                96.906364M, 97.90721M, 98.906254M }, "Tc"));
            m_content.Add("Te", new Element(130, 120, new decimal[] {
                119.90406M, 0.00M, 121.90304M, 122.90427M,
                123.90282M, 124.90443M, 125.90331M, 0.00M,
                127.904461M, 0.00M, 129.90622275M }, "Te"));
            m_content.Add("Th", new Element(232, 230, new decimal[] {
                230.03313M, 0.00M, 232.03806M }, "Th"));
            m_content.Add("Ti", new Element(48, 46, new decimal[] {
                45.952628M, 46.951759M, 47.947942M,
                48.947866M, 49.944787M }, "Ti"));
            m_content.Add("Tl", new Element(205, 203, new decimal[] {
                202.972345M, 0.00M, 204.974428M }, "Tl"));
            m_content.Add("Tm", new Element(169, 169, new decimal[] {
                168.93422M }, "Tm"));
            m_content.Add("Xe", new Element(132, 124, new decimal[] {
                123.90589M, 0.00M, 125.90430M, 0.00M, 127.903531M,
                128.90478086M, 129.9035094M, 130.905084M,
                131.90415509M, 0.00M, 133.905395M, 0.00M, 135.90721448M }, "Xe"));
            m_content.Add("Yb", new Element(174, 168, new decimal[] {
                167.93389M, 0.00M, 169.93477M, 170.93633M,
                171.93639M, 172.93822M, 173.93887M, 0.00M, 175.94258M }, "Yb"));
            m_content.Add("Zn", new Element(64, 64, new decimal[] {
                63.929142M, 0.00M, 65.926034M, 66.927128M,
                67.924845M, 0.00M, 69.92532M }, "Zn"));
            // Like the Ar entry, this array ends with a trailing comma, which adds nothing; the
            // array has seven entries. After this call the table holds 111 entries: 16
            // single-letter and 95 two-letter symbols.
            m_content.Add("Zr", new Element(90, 90, new decimal[] {
                89.90470M, 90.90564M, 91.90503M, 0.00M,
                93.90631M, 0.00M, 95.90827M, }, "Zr"));
        }

        #endregion Private methods

        #region Public functions

        /// <summary>
        /// Returns single Element by the symbol
        /// </summary>
        public Element this[string key]
        {
            // Forwards to the dictionary indexer. An unknown symbol throws KeyNotFoundException
            // and a null key throws ArgumentNullException, so use TryGetValue when a symbol may be
            // missing. Because case is ignored, this["fe"] returns the Fe entry.
            get
            {
                return m_content[key];
            }
            set
            { 
                // The interface requires a setter, but every assignment throws, even one that
                // would store the Element already held under that key.
                throw new InvalidOperationException("Write access to a readonly collection");
            }
        }

        /// <summary>
        /// Total count of elements
        /// </summary>
        public int Count
        {
            // For any instance whose constructor finished, this is 111. The table is filled before
            // the first constructor returns, and nothing in this class can add or remove entries
            // afterward.
            get { return m_content.Count; }
        }

        /// <summary>
        /// Always true - the elements class is a constant
        /// </summary>
        public bool IsReadOnly
        {
            // Callers that accept any ICollection can check this first and avoid the
            // InvalidOperationException that every mutating member here throws.
            get { return true; }
        }

        /// <summary>
        /// Collection of all symbols
        /// </summary>
        public ICollection<string> Keys
        {
            // Returns the dictionary's own key collection, not a copy. That collection is
            // read-only as an ICollection, so calling Add on it throws NotSupportedException
            // instead of changing the table.
            get { return m_content.Keys; }
        }

        /// <summary>
        /// Collection of all elements
        /// </summary>
        public ICollection<Element> Values
        {
            // Same as Keys: a live, read-only view of the stored Element objects, not a copy of
            // them.
            get { return m_content.Values; }
        }


        /// <summary>
        /// Write is prohibited for the static dictionary
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Always. 
        /// </exception>
        public void Add(KeyValuePair<string, Element> item)
        {
            // Throws before looking at the argument, so a null, duplicate or new item gets the
            // same InvalidOperationException.
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Write is prohibited for the static dictionary
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Always. 
        /// </exception>
        public void Add(string key, Element value)
        {
            // Throws unconditionally, so neither a new symbol nor one that already exists can be
            // added after initialization.
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Write is prohibited for the static dictionary
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Always. 
        /// </exception>
        public void Clear()
        {
            // Throws, so the table cannot be emptied, and every instance keeps seeing the same 111
            // entries.
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Checks if the KeyValuePair exist in the elements
        /// </summary>
        public bool Contains(KeyValuePair<string, Element> item)
        {
            // Dictionary has no public Contains taking a pair, so this resolves to the LINQ
            // Contains extension. That extension hands off to the dictionary's ICollection
            // Contains, which finds the key case-insensitively and then compares the value with
            // the default equality comparer for Element.
            return m_content.Contains(item);
        }

        /// <summary>
        /// Checks if the element by the given symbol exist
        /// </summary>
        public bool ContainsKey(string key)
        {
            // The key match ignores case, so ContainsKey("cl") is true. A null key throws
            // ArgumentNullException instead of returning false.
            return m_content.ContainsKey(key);
        }

        /// <summary>
        /// Copies the Dictionary elements to an Array, starting at a particular Array index.
        /// </summary>
        public void CopyTo(KeyValuePair<string, Element>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, Element>>)m_content).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator of KeyValuePairs
        /// </summary>
        public IEnumerator<KeyValuePair<string, Element>> GetEnumerator()
        {
            // Returns the dictionary's own enumerator. Every write through this class throws, so
            // nothing here changes the dictionary during enumeration. Dictionary does not define
            // the order in which entries come back.
            return m_content.GetEnumerator();
        }


        /// <summary>
        /// Removes the given pair from the Dictionary.
        /// Write is prohibited for the static dictionary
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Always. 
        /// </exception>
        public bool Remove(KeyValuePair<string, Element> item)
        {
            // Throws, so a pair cannot be removed even when it matches an entry exactly.
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Removes an element by the given symbol
        /// Write is prohibited for the static dictionary
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Always. 
        /// </exception>
        public bool Remove(string key)
        {
            // Throws for any key, whether or not it is present in the table.
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Gets the value and true if the element exists.
        /// Null and false if no element by the key exists.
        /// </summary>
        public bool TryGetValue(string key, out Element value)
        {
            // On a miss, value is set to default(Element) and the result is false. A null key
            // still throws ArgumentNullException, as with the indexer.
            return m_content.TryGetValue(key, out value);
        }

        /// <summary>
        /// Non-generic enumeration required by IEnumerable; it returns the same dictionary
        /// enumerator, so foreach over an untyped view yields the same pairs as objects.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Boxes the dictionary's struct enumerator, so each step returns its KeyValuePair as
            // an object instead of the typed pair the generic enumerator gives.
            return m_content.GetEnumerator();
        }
        #endregion Public functions
    }
}
