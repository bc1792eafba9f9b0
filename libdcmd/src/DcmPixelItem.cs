using System;

using System.Runtime.InteropServices;


namespace libdcmd
{
    /// <summary>
    /// Class for a DICOM pixel item.
    /// </summary>
    public class DcmPixelItem : DcmOtherByteOtherWord
    {
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr dcmPixelItem(IntPtr tag, uint len);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern void dcmPixelItem_Destructor(IntPtr ob);

        /// <summary>
        /// 构造函数，
        /// 创建类的新实例。
        /// </summary>
        public DcmPixelItem() { }

        /// <summary>
        /// 根据新重载的构造函数创建类的新实例
        /// </summary>
        /// <param name="tag">element tag</param>
        /// <param name="len">length of Byte Item, 0 indicate auto cal from tag</param>
        public DcmPixelItem(DcmTag tag, uint len = 0)
        {
            // The item created here belongs to this wrapper and is freed by the finalizer.
            SetPtr(dcmPixelItem(tag, len));
            Allocated = true;
        }

        /// <summary>
        /// 根据新重载的构造函数创建类的新实例
        /// </summary>
        public DcmPixelItem(IntPtr p)
        {
            // Wraps a handle owned elsewhere, such as an item of a pixel sequence. It is not
            // marked as owned.
            SetPtr(p);
        }

        /// <summary>
        /// 析构函数，
        /// 释放本机对象。
        /// </summary>
        ~DcmPixelItem()
        {
            // This finalizer runs before the DcmOtherByteOtherWord one. Clearing Allocated keeps
            // that base finalizer from destroying the same native object a second time.
            if (Allocated)
            {
                dcmPixelItem_Destructor(this);
                Allocated = false;
            }
        }
    }
}
