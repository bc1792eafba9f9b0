using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public class Dicom
    {
        /// <summary>
        /// Largest uint value, so it can never equal a real zero-based list index.
        /// </summary>
        public const uint DCM_EndOfListIndex = uint.MaxValue;

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern OFStatus dcmGetStatus();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmGetText();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmSetLogLevel(LogLevel logLevel);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmSetLogFile(String filename, String pattern);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmCodecRegister();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmCodecUnregister();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmSwapBytes(IntPtr value, uint byteLength, uint valWidth);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcm_FindNameOfUID(String uid, String defaultValue);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcm_FindUIDFromName(String name);
        /// <summary>
        /// The native function returns a one-byte bool; without I1 the default four-byte BOOL
        /// marshalling would read three more bytes into the result.
        /// </summary>
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcm_IsaStorageSOPClassUID([MarshalAs(UnmanagedType.LPStr)]String uid);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcm_SOPClassUIDToModality([MarshalAs(UnmanagedType.LPStr)]String sopClassUID, String defaultValue);

        public static void RegisterCodec()
        {
            dcmCodecRegister();
        }

        public static void UnregisterCodec()
        {
            dcmCodecUnregister();
        }

        public static OFStatus GetStatus()
        {
            return dcmGetStatus();
        }

        public static String GetStatusText()
        {
            // Marshal.PtrToStringAnsi returns a managed copy of the text, or null when the native
            // side gives back a null pointer.
            return Marshal.PtrToStringAnsi(dcmGetText());
        }
        public static void SetLogLevel(LogLevel logLevel)
        {
            dcmSetLogLevel(logLevel);
        }

        public static void SetLogFile(String filename, String pattern = "%D{%Y-%m-%d %H:%M:%S.%q} %5p: %m%n")
        {
            dcmSetLogFile(filename, pattern);
        }

        /// <summary>
        /// Swaps the byte order of each value in the array, so the valWidth is the width of one value.
        /// if the values are 16 bit, valWidth should be 2.
        /// <param name="value">the byte array of data you wanna swap</param>
        /// <param name="valWidth">the byte width of a data value</param>
        /// <returns>none</returns>
        /// </summary>
        public static void swapBytes(byte[] value, uint valWidth)
        {
            // The native swap needs a pointer, so the bytes go out to an unmanaged block and come
            // back, and the caller's array is changed in place. A null array throws here, before
            // anything is allocated.
            IntPtr tmpVal = Marshal.AllocCoTaskMem(value.Length);
            Marshal.Copy(value, 0, tmpVal, value.Length);
            // byteLength covers the whole buffer; with valWidth 2, the bytes 0x12, 0x34, 0x56,
            // 0x78 become 0x34, 0x12, 0x78, 0x56.
            dcmSwapBytes(tmpVal, (uint)value.Length, valWidth);
            Marshal.Copy(tmpVal, value, 0, value.Length);
            // AllocCoTaskMem memory is never collected, so it has to be freed here, after the copy
            // back.
            Marshal.FreeCoTaskMem(tmpVal);
        }

        /// <summary>
        /// Searches the references dictionary for a symbolic name of a UID indicated
        /// via its numeric value. 
        /// <param name="uid">the UID whose name is to be retrieved</param>
        /// <param name="defaultValue">default value to be returned if uid is unknown</param>
        /// <return>a character string reference specifying the name of the UID</return>
        /// </summary>
        public static String dcmFindNameOfUID(String uid, String defaultValue = "")
        {
            return Marshal.PtrToStringAnsi(dcm_FindNameOfUID(uid, defaultValue));
        }

        /// <summary>
        /// Searches the references dictionary for the reference of a UID indicated via its
        /// name.
        /// <param name="name">name of the UID whose value is to be retrieved</param>
        /// <return>a unique reference of the UID, NULL if name is unknown</return>
        /// </summary>
        public static String dcmFindUIDFromName(String name)
        {
            // An unknown name gives a null pointer, which comes back as a null string.
            return Marshal.PtrToStringAnsi(dcm_FindUIDFromName(name));
        }

        /// <summary>
        /// Checks whether a UID is a known storage SOP class UID.
        /// <param name="uid">the UID to be checked</param>
        /// <return>如果uid在dcmuid.c里面存在且为storageSOPclassuid返回TRUE，否则为FALSE</return>
        /// </summary>
        public static bool dcmIsaStorageSOPClassUID(String uid)
        {
            return dcm_IsaStorageSOPClassUID(uid);
        }

        /// <summary>
        /// Searches the references dictionary for a the modality name of a SOP class UID indicated
        /// via its numeric value. 
        /// <param name="sopClassUID">the UID whose name is to be retrieved</param>
        /// <param name="defaultValue">the default value returned if sopClassUID is unknown</param>
        /// <return>the modality name matching the SOP classs UID, default value if sop class uid is unknown</return>
        /// </summary>
        public static String dcmSOPClassUIDToModality(String sopClassUID, String defaultValue = "")
        {
            return Marshal.PtrToStringAnsi(dcm_SOPClassUIDToModality(sopClassUID, defaultValue));
        }
    }
}
