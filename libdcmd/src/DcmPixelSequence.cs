/*
 * Gives indexed access to the items of encapsulated pixel data, wrapping each item pointer the
 * native lookup returns in a DcmPixelItem.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmPixelSequence, the items of encapsulated pixel data
    /// </summary>
    public class DcmPixelSequence : DcmSeqenceOfItem
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmPixelSequence_getItem", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmPixelSequence_getItem(IntPtr seq, ref IntPtr item, UInt32 num);
        #endregion

        public bool getItem(out DcmPixelItem item, UInt32 num)
        {
            IntPtr ptr = IntPtr.Zero;
            item = null;
            // num counts from zero and includes the offset table item. An index past the end
            // returns false and leaves item null, as the JPEG test shows for index 2 of a two-item
            // sequence.
            bool result = dcmPixelSequence_getItem(this, ref ptr, num);
            if (result)
            {
                item = new DcmPixelItem(ptr);
            }
            return result;
        }
    }
}
