using System.Runtime.InteropServices;
using System;

#pragma warning disable 1591 // no documntaion in extern code


namespace libdcmd
{
    /// <summary>
    /// This class represents a list of DCM_ItemOffsetEntry structs, each containing an offset in a list of pixel fragments as well as the
    /// corresponding StreamCompression value.
    /// </summary>
    public class DcmOffsetList
    {
        private IntPtr m_offset;

        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmOffsetList", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmOffsetList();
        [DllImport("libdcmda.dll", EntryPoint = "dcmOffsetList_Destructor", CharSet = CharSet.Ansi)]
        static extern void dcmOffsetList_Destructor(IntPtr offset);
        #endregion

        /// <summary>
        /// The returned handle stays owned by this object and is freed by its finalizer, so keep
        /// the object reachable while native code uses it.
        /// </summary>
        public static implicit operator IntPtr(DcmOffsetList d)
        {
            return d.m_offset;
        }

        public DcmOffsetList()
        {
            m_offset = dcmOffsetList();
        }

        /// <summary>
        /// Releases the native list created in the constructor.
        /// </summary>
        ~DcmOffsetList()
        {
            dcmOffsetList_Destructor(this.m_offset);
        }

    }
}
