/*
 * Wraps a native element that holds raw binary values. Constructing it with a tag creates and owns
 * the native element, which the finalizer then destroys. The parameterless constructor leaves
 * ownership off, so an existing pointer can be attached with SetPtr. Both getters obtain a native
 * pointer and then copy as many values as the length field allows into a fresh managed array.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    /// <summary>
    /// Contains a buffer for binary data. This object has no special access methods for its
    /// contained data. To get the byte array use the getUint8Array-method, to get the 16 Bit array
    /// use the getUint16Array method.
    /// </summary>
    public class DcmOtherByteOtherWord : DcmElement
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmOtherByteOtherWord", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmOtherByteOtherWord(IntPtr tag, UInt32 len);
        [DllImport("libdcmda.dll", EntryPoint = "dcmOtherByteOtherWord_Destructor", CharSet = CharSet.Ansi)]
        static extern void dcmOtherByteOtherWord_Destructor(IntPtr ob);
        [DllImport("libdcmda.dll", EntryPoint = "dcmOtherByteOtherWord_getUint8Array", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmOtherByteOtherWord_getUint8Array(IntPtr ob, ref IntPtr byteValue);
        [DllImport("libdcmda.dll", EntryPoint = "dcmOtherByteOtherWord_getUint16Array", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmOtherByteOtherWord_getUint16Array(IntPtr ob, ref IntPtr wordValue);

        [DllImport("libdcmda.dll", EntryPoint = "dcmOtherByteOtherWord_putUint8Array", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmOtherByteOtherWord_putUint8Array(IntPtr ob, byte[] byteValue, UInt32 numBytes);
        #endregion
        public DcmOtherByteOtherWord()
        {
        }

        /// <summary>
        /// Allocated is set only here, so only elements created through this constructor are
        /// destroyed in the finalizer.
        /// </summary>
        public DcmOtherByteOtherWord(DcmTag tag, UInt32 len = 0)
        {
            base.SetPtr(dcmOtherByteOtherWord(tag, len));
            Allocated = true;
        }

        ~DcmOtherByteOtherWord()
        {
            if (Allocated)
            {
                dcmOtherByteOtherWord_Destructor(this);
            }
        }
        public virtual bool getUint8Array(ref byte[] value)
        {
            IntPtr val = IntPtr.Zero;
            bool result = dcmOtherByteOtherWord_getUint8Array(this, ref val);
            // value is cleared before the result is checked, so the caller receives null when the
            // native call returns false.
            value = null;
            if (result) {
                // The length field, in bytes, sets how much is copied from the native pointer.
                uint len_field = getLengthField();
                value = new byte[len_field];
                Marshal.Copy(val, value, 0, value.Length);
            }
            return result;
        }

        public virtual bool getUint16Array(ref UInt16[] value) {
            IntPtr val = IntPtr.Zero;
            bool result = dcmOtherByteOtherWord_getUint16Array(this, ref val);
            value = null;
            if (result)
            {
                uint len_field = getLengthField();
                // The word count is the byte length halved and rounded down. A length field of 10
                // gives 5 words, and 11 also gives 5, so the odd byte is left out.
                value = new UInt16[len_field/2];
                // Marshal.Copy has no UInt16[] overload. Casting through object lets the runtime
                // treat the UInt16[] as an Int16[] with the same element size, so the bits copy
                // unchanged.
                Marshal.Copy(val, (Int16[])(object)value, 0, value.Length);
            }
            return result;
        }

        /// <summary>
        /// The managed array is marshalled together with numBytes, and the native side takes that
        /// count as the data size.
        /// </summary>
        public virtual bool putUint8Array(byte[] value, uint numBytes) {
            return dcmOtherByteOtherWord_putUint8Array(this, value, numBytes);
        }
    }
}
