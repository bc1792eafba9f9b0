/*
 * Holds a native (group,element) key and exposes it as an IntPtr for native calls. The key is
 * either created here and freed by the finalizer, or adopted through SetPtr. Static fields give
 * ready keys for tags the program reads and writes. Equality compares group and element through
 * native calls, so two separately created keys for the same tag are equal.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmTagKey: a (group,element) pair
    /// </summary>
    public class DcmTagKey
    {
        IntPtr m_key;
        /// <summary>
        /// True only when this instance created m_key and so must release it in the finalizer.
        /// </summary>
        bool m_alloc;

        #region 内部方法
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagKey();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagKeyWithGroupElement(ushort g, ushort e);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmTagKey_Destructor(IntPtr key);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern ushort dcmTagKey_getGroup(IntPtr key);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern ushort dcmTagKey_getElement(IntPtr key);
        #endregion

        /// <summary>
        /// The static references keep these keys alive for the whole process, so they can be passed
        /// to native calls at any time.
        /// </summary>
        public static readonly DcmTagKey DCM_SpecificCharacterSet = new DcmTagKey(0x0008, 0x0005);
        public static readonly DcmTagKey DCM_SOPClassUID = new DcmTagKey(0x0008, 0x0016);
        public static readonly DcmTagKey DCM_MediaStorageSOPClassUID = new DcmTagKey(0x0002, 0x0002);
        public static readonly DcmTagKey DCM_TransferSyntaxUID = new DcmTagKey(0x0002, 0x0010);
        public static readonly DcmTagKey DCM_SamplesPerPixel = new DcmTagKey(0x0028, 0x0002);
        public static readonly DcmTagKey DCM_PlanarConfiguration = new DcmTagKey(0x0028, 0x0006);
        public static readonly DcmTagKey DCM_BitsAllocated = new DcmTagKey(0x0028, 0x0100);
        public static readonly DcmTagKey DCM_BitsStored = new DcmTagKey(0x0028, 0x0101);
        public static readonly DcmTagKey DCM_HighBit = new DcmTagKey(0x0028, 0x0102);
        public static readonly DcmTagKey DCM_WindowCenter = new DcmTagKey(0x0028, 0x1050);
        public static readonly DcmTagKey DCM_WindowWidth = new DcmTagKey(0x0028, 0x1051);

        public static implicit operator IntPtr(DcmTagKey d)
        {
            return d.m_key;
        }

        public static bool operator ==(DcmTagKey a, DcmTagKey b)
        {
            // Two nulls are equal, and null never equals a key. Otherwise, for example,
            // (0010,0020) read from an AT element equals a freshly built (0010,0020) because group
            // and element both match.
            if (a is null || b is null) return a is null && b is null;
            return a.getGroup() == b.getGroup() && a.getElement() == b.getElement();
        }

        public static bool operator !=(DcmTagKey a, DcmTagKey b)
        {
            return !(a == b);
        }

        /// <summary>
        /// With alloc false no native key is made and m_alloc stays false, so the instance waits
        /// for SetPtr and frees nothing.
        /// </summary>
        public DcmTagKey(bool alloc = true)
        {
            if (alloc)
            {
                m_key = dcmTagKey();
                m_alloc = true;
            }
        }

        public DcmTagKey(ushort g, ushort e)
        {
            m_key = dcmTagKeyWithGroupElement(g, e);
            m_alloc = true;
        }

        ~DcmTagKey()
        {
            if (m_alloc)
            {
                dcmTagKey_Destructor(m_key);
            }
        }

        /// <summary>
        /// Adopts an existing native key without changing m_alloc.
        /// </summary>
        public virtual void SetPtr(IntPtr ptr)
        {
            m_key = ptr;
        }

        public ushort getGroup()
        {
            return dcmTagKey_getGroup(m_key);
        }

        public ushort getElement()
        {
            return dcmTagKey_getElement(m_key);
        }
    }
}
