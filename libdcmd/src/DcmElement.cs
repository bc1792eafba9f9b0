/*
 * Reads the value of a native DICOM element in typed form, through P/Invoke calls into
 * libdcmda.dll. Every wrapper passes the element itself as the native handle. DcmObject's implicit
 * IntPtr conversion makes this work, so a pointer must be set before any call. Scalar getters fill
 * a local by reference. A false native result becomes an ApplicationException carrying
 * Dicom.GetStatusText(), so callers get either a value or an exception and never a status flag.
 * String getters size a StringBuilder for native code to write into. The array and partial-value
 * reads copy from unmanaged memory into managed arrays.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    public class DcmElement : DcmObject
    {
        #region P/Invoke
        /// <summary>
        /// The cache argument is always IntPtr.Zero when called from this class. The data is
        /// written to an unmanaged buffer that the caller provides.
        /// </summary>
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getPartialValue", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getPartialValue(IntPtr elm, IntPtr targetBuffer, UInt32 offset, UInt32 numBytes, IntPtr cache, E_ByteOrder byteOrder);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getLength", CharSet = CharSet.Ansi)]
        static extern UInt32 dcmElement_getLength(IntPtr elm, E_TransferSyntax xfer = E_TransferSyntax.EXS_LittleEndianImplicit, E_EncodingType enctype = E_EncodingType.EET_UndefinedLength);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_isLeaf", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_isLeaf(IntPtr elm);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getUint8", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getUint8(IntPtr elm, ref byte val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getSint16", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getSint16(IntPtr elm, ref Int16 val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getUint16", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getUint16(IntPtr elm, ref UInt16 val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getSint32", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getSint32(IntPtr elm, ref Int32 val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getUint32", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getUint32(IntPtr elm, ref UInt32 val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getFloat32", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getFloat32(IntPtr elm, ref Single val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getFloat64", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getFloat64(IntPtr elm, ref Double val, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getTagVal", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getTagVal(IntPtr elm, ref UInt16 g, ref UInt16 e, UInt32 pos);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getOFString", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getOFString(IntPtr elm, [MarshalAs(UnmanagedType.LPStr)] StringBuilder str, UInt32 pos, bool normalize = true);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getOFStringArray", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getOFStringArray(IntPtr elm, [MarshalAs(UnmanagedType.LPStr)] StringBuilder str, bool normalize = true);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getString", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getString(IntPtr elm, [MarshalAs(UnmanagedType.LPStr)] StringBuilder val);
        [DllImport("libdcmda.dll", EntryPoint = "dcmElement_getFloat32Array", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmElement_getFloat32Array(IntPtr elm, ref IntPtr val);
        #endregion

        public DcmElement()
        {
        }
        ~DcmElement()
        {
        }

        /// <summary>
        /// Returns the length the native side computes for the given transfer syntax and encoding.
        /// With no arguments it asks for implicit little endian with undefined length.
        /// </summary>
        public virtual UInt32 getLength(E_TransferSyntax xfer = E_TransferSyntax.EXS_LittleEndianImplicit, E_EncodingType enctype = E_EncodingType.EET_UndefinedLength)
        {
            return dcmElement_getLength(this, xfer, enctype);
        }
        public virtual bool isLeaf() {
            return dcmElement_isLeaf(this);
        }
        /// <summary>
        /// pos is passed to the native getter unchanged. The initial 0 is never returned on
        /// failure, because a false result throws first. The other scalar getters below follow the
        /// same pattern.
        /// </summary>
        public byte getUint8(UInt32 pos = 0)
        {
            byte val = 0;
            bool result = dcmElement_getUint8(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        public Int16 getSint16(UInt32 pos = 0)
        {
            Int16 val = 0;
            bool result = dcmElement_getSint16(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        public UInt16 getUint16(UInt32 pos = 0)
        {
            UInt16 val = 0;
            bool result = dcmElement_getUint16(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        public Int32 getSint32(UInt32 pos = 0)
        {
            Int32 val = 0;
            bool result = dcmElement_getSint32(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        public UInt32 getUint32(UInt32 pos = 0)
        {
            UInt32 val = 0;
            bool result = dcmElement_getUint32(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        public Single getFloat32(UInt32 pos = 0)
        {
            Single val = 0;
            bool result = dcmElement_getFloat32(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        /// <summary>
        /// The native call returns only a pointer. The element count comes from getVM() instead, so
        /// the native array must hold at least VM floats. For example, a VM of 3 copies 12 bytes
        /// into three Singles.
        /// </summary>
        public Single[] getFloat32Array() {
            IntPtr val = IntPtr.Zero;
            bool result = dcmElement_getFloat32Array(this, ref val);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            Single[] ret = new Single[getVM()];
            Marshal.Copy(val,ret,0,ret.Length);
            return ret;
        }

        public Double getFloat64(UInt32 pos = 0)
        {
            Double val = 0;
            bool result = dcmElement_getFloat64(this, ref val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val;
        }
        /// <summary>
        /// The group and element numbers come back through two ref outputs and are combined into a
        /// DcmTagKey.
        /// </summary>
        public DcmTagKey getTagVal(UInt32 pos = 0)
        {
            UInt16 g = 0;
            UInt16 e = 0;
            bool result = dcmElement_getTagVal(this, ref g, ref e, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return new DcmTagKey(g, e);
        }
        /// <summary>
        /// maxSize only sets the StringBuilder's capacity, which is the buffer the marshaller hands
        /// to native code, so the text written must fit in it. normalize keeps its default of true.
        /// </summary>
        public string getOFString(UInt32 maxSize, UInt32 pos = 0)
        {
            StringBuilder val = new StringBuilder((int)maxSize);
            bool result = dcmElement_getOFString(this, val, pos);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val.ToString();
        }
        /// <summary>
        /// Unlike getOFString, no position is passed, so the native call works on the element's
        /// values as a whole. normalize stays true.
        /// </summary>
        public string getOFStringArray(UInt32 maxSize)
        {
            StringBuilder val = new StringBuilder((int)maxSize);
            bool result = dcmElement_getOFStringArray(this, val);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val.ToString();
        }
        /// <summary>
        /// maxSize again only sets the capacity of the buffer the native code writes into.
        /// </summary>
        public string getString(UInt32 maxSize)
        {
            StringBuilder val = new StringBuilder((int)maxSize);
            bool result = dcmElement_getString(this, val);
            if (!result) throw new ApplicationException(Dicom.GetStatusText());
            return val.ToString();
        }
        /// <summary>
        /// Only valid for Subclasses OtherByteOtherWord, OtherByte, OtherWord
        /// </summary>
        /// <param name="targetBuffer"></param>
        /// <param name="offset"></param>
        /// <param name="numBytes"></param>
        /// <param name="byteOrder"></param>
        /// <returns></returns>
        public bool getPartialValue(byte[] targetBuffer, UInt32 offset, UInt32 numBytes, E_ByteOrder byteOrder)
        {
            // The data is staged in a CoTaskMem block of numBytes because the native call writes
            // to unmanaged memory. If the call fails, the block is freed before the exception is
            // thrown.
            IntPtr target = Marshal.AllocCoTaskMem((int)numBytes);
            bool result = dcmElement_getPartialValue(this, target, offset, numBytes, IntPtr.Zero, byteOrder);
            if (!result) { Marshal.FreeCoTaskMem(target); throw new ApplicationException(Dicom.GetStatusText()); }
            // offset applies only to the source inside the element, and the copy always starts at
            // targetBuffer[0]. targetBuffer therefore needs at least numBytes entries. For
            // example, offset 100 with numBytes 16 fills targetBuffer[0..15].
            Marshal.Copy(target, targetBuffer, 0, (int)numBytes);
            Marshal.FreeCoTaskMem(target);
            // This is always true at this point, since a false result has already thrown.
            return result;
        }
    }
}
