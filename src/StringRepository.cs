/*
 * Stores two string lists, formulas and species, as multi-string values under one subkey of the
 * current user's registry hive. Reads return an empty array when the key or value is missing or
 * any error occurs; writes create the key as needed and swallow failures.
 */
using Microsoft.Win32;

namespace Brimerel.MassCalculator
{
    static class StringRepository
    {
        const string BaseName = @"Software\Brimerel Scientific\MassCalculator";
        const string FormulaName = @"Formulas";
        const string SpeciesName = @"Species";

        internal static string[] Formulas
        {
            get
            {
                try
                {
                    using (var subKey = Registry.CurrentUser.OpenSubKey(BaseName))
                    {
                        if (subKey != null)
                        {
                            // A value stored as another kind fails the string[] cast; the
                            // exception is caught and an empty array is returned.
                            return (string[])subKey.GetValue(FormulaName) ?? new string[0];
                        }
                    }
                }
                catch
                {
                }
                return new string[0];
            }
            // The whole list is replaced; a null value makes SetValue throw, which is swallowed,
            // so nothing is stored.
            set
            {
                try
                {
                    using (var subKey = Registry.CurrentUser.CreateSubKey(BaseName))
                    {
                        subKey.SetValue(FormulaName, value, RegistryValueKind.MultiString);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same storage and error handling as Formulas, under its own value name.
        /// </summary>
        internal static string[] Species
        {
            get
            {
                try
                {
                    using (var subKey = Registry.CurrentUser.OpenSubKey(BaseName))
                    {
                        if (subKey != null)
                        {
                            return (string[])subKey.GetValue(SpeciesName) ?? new string[0];
                        }
                    }
                }
                catch
                {
                }
                return new string[0];
            }
            set
            {
                try
                {
                    using (var subKey = Registry.CurrentUser.CreateSubKey(BaseName))
                    {
                        subKey.SetValue(SpeciesName, value, RegistryValueKind.MultiString);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
