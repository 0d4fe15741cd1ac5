/*
 * Declares an interface with a fixed GUID for reporting a working document name. Also provides
 * helpers that store DateTime values in a per-user registry key as tick strings and read them
 * back.
 */
using System;
using Microsoft.Win32;




namespace BraveLix
{
    #region ICADOnToolsWorkingDocumentHolder
    [System.Runtime.InteropServices.Guid("5DEA42D5-BA14-467e-ABF8-D52CBA41DBDA")]
    public interface ICADOnToolsWorkingDocumentHolder
    {
        void GetWorkingDocumentName(out string name);
    }
    #endregion

    public static class RegistryOperations
    {
        public static void WriteDateTimeToRegistry(DateTime dt, string name)
        {
            try
            {
                RegistryKey rk_base = Registry.CurrentUser;
                using (RegistryKey rk = rk_base.CreateSubKey(@"Software\Selvatro\MAGNET CAD-On"))
                {
                    // Stored as the decimal Ticks count, so reading it back restores the same
                    // instant; the DateTime Kind is not kept.
                    rk.SetValue(name, dt.Ticks.ToString());
                }
            }
            catch (Exception) { }
        }

        public static bool ReadDateTimeFromRegistry(string name, out DateTime dt)
        {
            try
            {
                RegistryKey rk_base = Registry.CurrentUser;
                // CreateSubKey also creates the key if it is absent, so reading from a new profile
                // finds a missing value rather than a missing key.
                using (RegistryKey rk = rk_base.CreateSubKey(@"Software\Selvatro\MAGNET CAD-On"))
                {
                    string read_value = (string)rk.GetValue(name);
                    // A missing value reads as null, which Convert.ToInt64 turns into 0, so the
                    // result is DateTime.MinValue and true. Non-numeric text throws and goes to
                    // the catch.
                    dt = new DateTime(Convert.ToInt64(read_value));
                    return true;
                }
            }
            catch (Exception)
            {
                // On any failure, dt is set to the default DateTime and the method reports false.
                dt = new DateTime();
                return false;
            }
        }
    }


}
