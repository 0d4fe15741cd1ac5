using System.Runtime.InteropServices;
using System.Security;




namespace BraveLix
{
    /// <summary>
    /// Provides wrappers for native shell functions.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// Compares digits numerically, so "file2" sorts before "file10". Returns a negative, zero
        /// or positive result.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
