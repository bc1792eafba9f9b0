/*
 * Wraps a native meta-information object from libdcmda.dll as a DcmItem: the constructor creates
 * it, the finalizer destroys it, and getOriginalXfer reads its transfer syntax.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmMetaInfo
    /// </summary>
    public class DcmMetaInfo : DcmItem
    {
        #region DLL imports
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr dcmMetaInfo();

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern void dcmMetaInfo_Destructor(IntPtr metainfo);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern int dcmMetaInfo_getOriginalXfer(IntPtr metainfo);
        #endregion
        
        #region Methods

        /// <summary>
        /// base(false) stops DcmItem from allocating its own native item, so only the meta-info
        /// object is created here.
        /// </summary>
        public DcmMetaInfo(bool alloc = true):base(false)
        {
            if (alloc)
            {
                SetPtr(dcmMetaInfo());
                Allocated = true;
            }
        }
        ~DcmMetaInfo()
        {
            if (Allocated)
            {
                dcmMetaInfo_Destructor(this);
                // Clearing the flag stops the base DcmItem finalizer, which runs next, from
                // destroying the same pointer a second time.
                Allocated = false;
            }
        }

        /// <summary>
        /// returns the transfer syntax
        /// </summary>
        /// <returns></returns>
        public E_TransferSyntax getOriginalXfer()
        {
            // The native int is cast straight to the enum, with no range check.
            return (E_TransferSyntax)dcmMetaInfo_getOriginalXfer(this);
        }
        #endregion
    }
}
