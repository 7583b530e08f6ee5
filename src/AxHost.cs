using System;
using System.Runtime.InteropServices;

namespace AxHostNET
{
    /// <summary>
    /// Static wrappers over two native libraries: the hook library turns the ActiveX hosting modes
    /// on or off, and the host library creates COM objects from a ProgID or CLSID string.
    /// </summary>
    public class AxHost 
    {
        const string szHookDLL = "AxHook.dll";
        const string szAxHostEnableFunc = "AxHostEnable";
        const string szHostDLL = "AxHost.dll";
        /// <summary>
        /// Decorated stdcall export name, so GetProcAddress must be given exactly this form for the
        /// dynamic lookup to find it.
        /// </summary>
        const string szCreateObjectAxFunc = "_CreateObjectAx@8";

        /// <summary>
        /// The flags are bit masks combined with OR; for example AXHOST_ALL is 0x1 | 0x10 | 0x100 =
        /// 0x111, the same value as AXHOST_ENABLE.
        /// </summary>
        public const uint AXHOST_DISABLE = 0x00000000;

        public const uint AXHOST_SYSTEM_DEFAULT = 0x00000001;
        public const uint AXHOST_32 = 0x00000010;
        public const uint AXHOST_64 = 0x00000100;
        public const uint AXHOST_ALL_32 = AXHOST_SYSTEM_DEFAULT | AXHOST_32;
        public const uint AXHOST_ALL_64 = AXHOST_SYSTEM_DEFAULT | AXHOST_64;
        public const uint AXHOST_ALL = AXHOST_SYSTEM_DEFAULT | AXHOST_32 | AXHOST_64;
        public const uint AXHOST_ENABLE = AXHOST_SYSTEM_DEFAULT | AXHOST_32 | AXHOST_64;

        /// <summary>
        /// Both architecture bits without the system-default bit, 0x110.
        /// </summary>
        public const uint AXHOST_OUTPROC = AXHOST_64 | AXHOST_32;

        /// <summary>
        /// The multi bits sit above the bits used by AXHOST_ALL, so they can be ORed in without
        /// overlapping it.
        /// </summary>
        public const uint AXHOST_MULTI_32 = 0x00001000;
        public const uint AXHOST_MULTI_64 = 0x00010000;
        public const uint AXHOST_MULTI = AXHOST_MULTI_32 | AXHOST_MULTI_64;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint pfAxHostEnable(uint dwFlags);

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibrary(string dllToLoad);
        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle")]
        static extern IntPtr GetModuleHandle(string lpModuleName);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Bound by the runtime on first call, so a missing AxHook.dll surfaces as an exception
        /// here, unlike the dynamic variant which returns 0.
        /// </summary>
        [DllImport(szHookDLL, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 AxHostEnable(UInt32 dwFlags = AXHOST_ENABLE);

        /// <summary>
        /// Returns the native function's result, or 0 when disabling or when the library or export
        /// cannot be found.
        /// </summary>
        public static UInt32 AxHostEnableDynamic(UInt32 dwFlags = AXHOST_ENABLE)
        {
            UInt32 dwResult = 0;

            // GetModuleHandle only reports an already loaded module and does not add a reference,
            // so a null handle decides whether LoadLibrary is needed.
            IntPtr hDLL = GetModuleHandle(szHookDLL);

            if (dwFlags.CompareTo(AXHOST_DISABLE) == 0)
	        {
                // Disabling only releases one reference to the module; the native AxHostEnable
                // function is not called, and the result stays 0.
                if (hDLL != IntPtr.Zero)
                {
                    AxHost.FreeLibrary(hDLL);
                }
	        }
            else
	        {
                if (hDLL == IntPtr.Zero)
                {
                    // The enable path never frees this handle, so the module stays loaded until a
                    // later call with AXHOST_DISABLE.
                    hDLL = LoadLibrary(szHookDLL);
                }

                if (hDLL != IntPtr.Zero)
	            {
                    IntPtr p = GetProcAddress(hDLL, szAxHostEnableFunc);

                    if (p != IntPtr.Zero)
		            {
                        pfAxHostEnable fnAxHostEnable = (pfAxHostEnable)Marshal.GetDelegateForFunctionPointer(
                            p, typeof(pfAxHostEnable));
                    	if (fnAxHostEnable != null)
                        {
                            dwResult = fnAxHostEnable(dwFlags);
                        }
		            }
	            }
	        }

            return dwResult;
        }

        [DllImport(szHostDLL, EntryPoint = szCreateObjectAxFunc, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CreateObjectAx([MarshalAs(UnmanagedType.LPWStr)] string lpcsGUIDorProgID, UInt32 dwFlags = AXHOST_ENABLE);

        /// <summary>
        /// Returns null on any failure; all exceptions are swallowed.
        /// </summary>
        public static Object AxHostCreateObject(string szProgIDorCLSID, UInt32 dwFlags = AXHOST_ENABLE)
        {
            Object oAX = null;
            try
            {
                IntPtr ip = CreateObjectAx(szProgIDorCLSID, dwFlags);
                if (ip == IntPtr.Zero)
	            {
                    // Thrown only to reach the catch block below and return null.
                    throw new System.SystemException();
	            }
                oAX = Marshal.GetObjectForIUnknown(ip);
                // GetObjectForIUnknown takes its own reference for the runtime wrapper, so this
                // releases the reference the native call handed back.
                Marshal.Release(ip);
            }
            catch
            {
                oAX = null;
            }
            return oAX;
        }

        private delegate IntPtr pfCreateObjectAx([MarshalAs(UnmanagedType.LPWStr)] string lpcsGUIDorProgID, UInt32 dwFlags);

        /// <summary>
        /// Loads and frees the host library on every call, instead of binding it once like
        /// AxHostCreateObject.
        /// </summary>
        public static Object AxHostCreateObjectDynamic(string szProgIDorCLSID, UInt32 dwFlags = AXHOST_ENABLE)
        {
            Object oAX = null;

            IntPtr hHostDLL = LoadLibrary(szHostDLL);
            if (hHostDLL != IntPtr.Zero)
            {
                IntPtr ip = GetProcAddress(hHostDLL, szCreateObjectAxFunc);
                if (ip != IntPtr.Zero)
                {
                    pfCreateObjectAx fnCreateObjectAx = (pfCreateObjectAx)Marshal.GetDelegateForFunctionPointer(
                                                    ip, typeof(pfCreateObjectAx));
                    if (fnCreateObjectAx != null)
                    {
                        try
                        {
                            // The variable is reused: it held the export address and now holds the
                            // returned interface pointer.
                            ip = fnCreateObjectAx(szProgIDorCLSID, dwFlags);
                            if (ip == IntPtr.Zero)
                            {
                                throw new System.SystemException();
                            }
                            oAX = Marshal.GetObjectForIUnknown(ip);
                            Marshal.Release(ip);
                        }
                        catch
                        {
                            oAX = null;
                        }
                    }
                }

                // Runs whether or not creation succeeded, balancing the LoadLibrary call above.
                AxHost.FreeLibrary(hHostDLL);
            }

            return oAX;
        }
    }
}
