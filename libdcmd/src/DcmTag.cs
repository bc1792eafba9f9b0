/*
 * Wraps a native DICOM tag object. Every constructor except DcmTag(false) asks the native library
 * for a new tag, built from nothing, from a tag key, from a group and element pair, or from either
 * of those with a VR. It then sets m_alloc so that the finalizer frees the tag. The pointer is
 * kept both in m_tag and in the base class through the overridden SetPtr. The getters pass m_tag
 * to the native side and convert what comes back into managed values.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public class DcmTag : DcmTagKey
    {
        /// <summary>
        /// Mirror of the base class pointer; the native getters in this class read this field
        /// rather than the base.
        /// </summary>
        IntPtr m_tag;
        bool m_alloc;

        #region 内部方法
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTag();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagWithTagKey(IntPtr akey);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagWithGroupElement(ushort g, ushort e);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagWithTagKeyVR(IntPtr akey, IntPtr avr);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTagWithGroupElementVR(ushort g, ushort e, IntPtr avr);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmTag_Destructor(IntPtr tag);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTag_getVR(IntPtr tag);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern DcmEVR dcmTag_getEVR(IntPtr tag);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTag_getVRName(IntPtr tag);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmTag_getTagName(IntPtr tag);
        #endregion
        
        public static implicit operator IntPtr(DcmTag d)
        {
            return d.m_tag;
        }


        /// <summary>
        /// 构造函数，初始化 <see cref="DcmTag"/> 类的新实例。
        /// </summary>
        public DcmTag(bool alloc = true)
            : base(false)
        {
            // With alloc false, m_alloc stays false and m_tag stays zero until SetPtr is called.
            if (alloc)
            {
                m_tag = dcmTag();
                SetPtr(m_tag);
                m_alloc = true;
            }
        }

        /// <summary>
        /// 构造函数，初始化 <see cref="DcmTag"/> 类的新实例。
        /// </summary>
        /// <param name="key">DicomTag.key(DcmTagKey)</param>
        public DcmTag(DcmTagKey key) : base(false)
        {
            m_tag = dcmTagWithTagKey(key);
            SetPtr(m_tag);
            m_alloc = true;
        }

        /// <summary>
        /// 构造函数，初始化 <see cref="DcmTag"/> 类的新实例。
        /// </summary>
        /// <param name="g">Tag's group value</param>
        /// <param name="e">Tag's element value</param>
        public DcmTag(ushort g, ushort e) : base(false)
        {
            m_tag = dcmTagWithGroupElement(g, e);
            SetPtr(m_tag);
            m_alloc = true;
        }

        /// <summary>
        /// 构造函数，初始化 <see cref="DcmTag"/> 类的新实例。
        /// </summary>
        /// <param name="key"> Tag's Key class</param>
        /// <param name="vr"> Tag's value represent</param>
        public DcmTag(DcmTagKey key, DcmVR vr) : base(false)
        {
            m_tag = dcmTagWithTagKeyVR(key, vr);
            SetPtr(m_tag);
            m_alloc = true;
        }

        /// <summary>
        /// 构造函数，初始化 <see cref="DcmTag"/> 类的新实例。
        /// </summary>
        /// <param name="g"> Tag's group value</param>
        /// <param name="e" >Tag's element value</param>
        /// <param name="vr">Tag's value represent</param>
        public DcmTag(ushort g, ushort e, DcmVR vr) : base(false)
        {
            m_tag = dcmTagWithGroupElementVR(g, e, vr);
            SetPtr(m_tag);
            m_alloc = true;
        }

        ~DcmTag()
        {
            // A pointer attached through SetPtr on an instance made with alloc false is never
            // freed here.
            if (m_alloc)
            {
                dcmTag_Destructor(m_tag);
            }
        }


        /// <summary>
        /// Sets m_tag before the base copy so that both stay equal; the constructors also call
        /// this, which assigns m_tag a second time with the same value.
        /// </summary>
        public override void SetPtr(IntPtr ptr)
        {
            m_tag = ptr;
            base.SetPtr(ptr);
        }

        //*** 功能接口
        public DcmVR getVR()
        {
            // A new wrapper is created on every call, with no cache; it is built with false and
            // then pointed at the VR returned for this tag.
            DcmVR vr = new DcmVR(false);
            vr.SetPtr(dcmTag_getVR(m_tag));
            return vr;
        }

        public DcmEVR getEVR()
        {
            return dcmTag_getEVR(m_tag);
        }

        public String getVRName()
        {
            // PtrToStringAnsi copies the native characters into a new managed string and returns
            // null for a zero pointer.
            return Marshal.PtrToStringAnsi(dcmTag_getVRName(m_tag));
        }

        public DcmTagKey getXTag()
        {
            // Returns a new key object built from this tag's group and element, not a view of this
            // tag.
            return new DcmTagKey(getGroup(), getElement());
        }

        public String getTagName()
        {
            return Marshal.PtrToStringAnsi(dcmTag_getTagName(m_tag));
        }
    }
}
