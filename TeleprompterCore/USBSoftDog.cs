/*
 * Opens and closes a hardware key through a native library, choosing between two sets of DLL
 * bindings by process bitness.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Teleprompter.Core
{
    /// <summary>
    /// 软加密
    /// </summary>
    internal static class USBSoftDog
    {
        /// <summary>
        /// Each export is bound twice, once per library. DllImport resolves a library only at its
        /// first call, so only the one matching the process bitness gets loaded.
        /// </summary>
        [DllImport(@"xjkKeyMana.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "xjkOpenKeyEx")]
        private static extern bool xjkOpenKeyEx_32(byte[] cUserName, byte[] btPassWord);

        [DllImport(@"xjkKeyMana.dll", EntryPoint = "xjkCloseKey")]
        private static extern void xjkCloseKey_32();

        [DllImport(@"xjkKeyApi.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "xjkOpenKeyEx")]
        private static extern bool xjkOpenKeyEx_64(byte[] cUserName, byte[] btPassWord);

        [DllImport(@"xjkKeyApi.dll", EntryPoint = "xjkCloseKey")]
        private static extern void xjkCloseKey_64();

        internal static bool Open(string userName, string pwd)
        {
            bool result = false;
            // The name is copied into a zeroed 257-byte buffer and the password into a zeroed
            // 32-byte one, so unused bytes stay zero. Input longer than its buffer throws
            // IndexOutOfRangeException, and the bytes produced by Encoding.Default depend on the
            // runtime and system settings.
            byte[] cUserName = new byte[257];
            byte[] user = Encoding.Default.GetBytes(userName);
            int j = 0;
            for (j = 0; j < user.Length; j++)
                cUserName[j] = user[j];

            byte[] btPassWord = new byte[32];
            byte[] pass = Encoding.Default.GetBytes(pwd);
            for (j = 0; j < pass.Length; j++)
                btPassWord[j] = pass[j];
            #region EE236_xjkOpenKeyEx()
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; any other size leaves
            // result false.
            switch (IntPtr.Size)
            {
                case 4:
                    result = xjkOpenKeyEx_32(cUserName, btPassWord);
                    break;
                case 8:
                    result = xjkOpenKeyEx_64(cUserName, btPassWord);
                    break;
                default:
                    break;
            }
            #endregion
            return result;
        }

        internal static void Close()
        {
            // Uses the same bitness choice as Open; for any other size nothing is called.
            switch (IntPtr.Size)
            {
                case 4:
                    xjkCloseKey_32();
                    break;
                case 8:
                    xjkCloseKey_64();
                    break;
                default:
                    break;
            }
        }
    }
}
