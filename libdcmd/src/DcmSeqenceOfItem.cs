/*
 * Wraps a native sequence of items, reporting its item count and wrapping each item pointer as a
 * DcmItem; DcmPixelSequence builds on it.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmSequenceOfItems
    /// </summary>
    public class DcmSeqenceOfItem : DcmElement
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmSequenceOfItems_card", CharSet = CharSet.Ansi)]
        static extern UInt32 dcmSequenceOfItems_card(IntPtr sq);
        [DllImport("libdcmda.dll", EntryPoint = "dcmSequenceOfItems_getItem", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmSequenceOfItems_getItem(IntPtr sq, UInt32 num);
        #endregion

        /// <summary>
        /// Leaves the pointer unset, for subclasses that receive it later through SetPtr.
        /// </summary>
        public DcmSeqenceOfItem()
        {
        }

        public DcmSeqenceOfItem(DcmElement elem)
        {
            SetPtr(elem);
        }

        public UInt32 card()
        {
            return dcmSequenceOfItems_card(this);
        }

        public DcmItem getItem(UInt32 num)
        {
            // No range check happens here, so callers keep num below card().
            return new DcmItem(dcmSequenceOfItems_getItem(this, num));
        }
    }
}
