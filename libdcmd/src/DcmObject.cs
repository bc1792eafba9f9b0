/*
 * Holds the native object pointer that every wrapper shares, and reads header facts such as the
 * VR, tag, VM and length field directly from the native side. The implicit IntPtr conversion lets
 * this class and its subclasses pass themselves to P/Invoke calls. Nothing is freed here; the
 * Allocated flag records ownership for subclass finalizers to check.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    public class DcmObject
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmObject_getVR", CharSet = CharSet.Ansi)]
        static extern DcmEVR dcmObject_getVR(IntPtr obj);
        [DllImport("libdcmda.dll", EntryPoint = "dcmObject_getGTag", CharSet = CharSet.Ansi)]
        static extern UInt16 dcmObject_getGTag(IntPtr obj);
        [DllImport("libdcmda.dll", EntryPoint = "dcmObject_getETag", CharSet = CharSet.Ansi)]
        static extern UInt16 dcmObject_getETag(IntPtr obj);
        [DllImport("libdcmda.dll", EntryPoint = "dcmObject_getVM", CharSet = CharSet.Ansi)]
        static extern UInt32 dcmObject_getVM(IntPtr obj);
        [DllImport("libdcmda.dll", EntryPoint = "dcmObject_getLengthField", CharSet = CharSet.Ansi)]
        static extern UInt32 dcmObject_getLengthField(IntPtr obj);
        #endregion
        private IntPtr m_object;
        private bool m_alloc;

        public bool Allocated { get { return m_alloc; } set { m_alloc = value; } }

        /// <summary>
        /// Returns m_object as it is. It stays zero until SetPtr runs, so calls made before then
        /// pass a null handle.
        /// </summary>
        public static implicit operator IntPtr(DcmObject d)
        {
            return d.m_object;
        }
        public DcmObject()
        {
        }
        ~DcmObject()
        {
        }
        public virtual void SetPtr(IntPtr ptr)
        {
            this.m_object = ptr;
        }
        public DcmEVR getVR()
        {
            return dcmObject_getVR(this);
        }
        public UInt16 getGTag()
        {
            return dcmObject_getGTag(this);
        }
        public UInt16 getETag()
        {
            return dcmObject_getETag(this);
        }
        /// <summary>
        /// Builds the DcmTag from two separate native calls, one for the group and one for the
        /// element.
        /// </summary>
        public DcmTag getTag()
        {
            return new DcmTag(getGTag(), getETag());
        }
        public UInt32 getVM()
        {
            return dcmObject_getVM(this);
        }
        public UInt32 getLengthField() {
            return dcmObject_getLengthField(this);
        }
    }
}
