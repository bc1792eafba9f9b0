/*
 * Wraps a native pixel data element so callers can ask for its encapsulated form. The native call
 * reports success and hands back a sequence pointer, which is then wrapped as a DcmPixelSequence.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmPixelData, the Pixel Data element (7FE0,0010)
    /// </summary>
    public class DcmPixelData : DcmPolymorphOBOW
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmPixelData_getEncapsulatedRepresentation", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmPixelData_getEncapsulatedRepresentation(IntPtr pix, E_TransferSyntax repType, IntPtr repParam, ref IntPtr pixSeq);
        #endregion

        public DcmPixelData(DcmElement elem)
        {
            SetPtr(elem);
        }

        public bool getEncapsulatedRepresentation(E_TransferSyntax repType, DcmRepresentationParameter repParam, out DcmPixelSequence pixSeq)
        {
            IntPtr seq = IntPtr.Zero;
            pixSeq = null;
            // The wrapper and repParam go in as native pointers. On false, as for native
            // uncompressed pixel data in the tests, pixSeq stays null and seq is never wrapped.
            bool result = dcmPixelData_getEncapsulatedRepresentation(this, repType, repParam, ref seq);
            if (result)
            {
                pixSeq = new DcmPixelSequence();
                pixSeq.SetPtr(seq);
            }
            return result;
        }
    }
}
