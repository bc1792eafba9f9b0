using System;
using System.Runtime.InteropServices;
using System.Text;

namespace libdcmd
{
    /// <summary>
    /// wrapper for DcmItem
    /// </summary>
    public class DcmItem : DcmObject
    {

        #region Dll-Imports

        /// <summary>
        /// Creates a native item. It is destroyed by the finalizer only when this wrapper allocated
        /// it.
        /// </summary>
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr dcmItem();

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern void dcmItem_Destructor(IntPtr item);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern UInt32 dcmItem_card(IntPtr item);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr dcmItem_getElement(IntPtr item, UInt32 num);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_tagExists(IntPtr item, UInt16 g, UInt16 e, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_tagExistsWithValue(IntPtr item, UInt16 g, UInt16 e, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetElement(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, bool searchIntoSub, bool createCopy);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetString(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint8(IntPtr item, UInt16 g, UInt16 e, ref byte value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint8Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint16(IntPtr item, UInt16 g, UInt16 e, ref UInt16 value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint16Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetSint16(IntPtr item, UInt16 g, UInt16 e, ref Int16 value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetSint16Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint32(IntPtr item, UInt16 g, UInt16 e, ref UInt32 value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetUint32Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetSint32(IntPtr item, UInt16 g, UInt16 e, ref Int32 value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetSint32Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetFloat32(IntPtr item, UInt16 g, UInt16 e, ref Single value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetFloat32Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetFloat64(IntPtr item, UInt16 g, UInt16 e, ref Double value, UInt32 pos, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_findAndGetFloat64Array(IntPtr item, UInt16 g, UInt16 e, ref IntPtr value, ref UInt32 count, bool searchIntoSub);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertString(IntPtr item, UInt16 g, UInt16 e, String value, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertUint8Array(IntPtr item, UInt16 g, UInt16 e, byte[] value, UInt32 count, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertUint16(IntPtr item, UInt16 g, UInt16 e, UInt16 value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertUint16Array(IntPtr item, UInt16 g, UInt16 e, UInt16[] value, UInt32 count, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertSint16(IntPtr item, UInt16 g, UInt16 e, Int16 value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertSint16Array(IntPtr item, UInt16 g, UInt16 e, Int16[] value, UInt32 count, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertUint32(IntPtr item, UInt16 g, UInt16 e, UInt32 value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertSint32(IntPtr item, UInt16 g, UInt16 e, Int32 value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertFloat32(IntPtr item, UInt16 g, UInt16 e, Single value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_putAndInsertFloat64(IntPtr item, UInt16 g, UInt16 e, Double value, UInt32 pos, bool replaceOld);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool dcmItem_insert(IntPtr item, IntPtr elem, bool replaceOld, bool checkInsertOrder);

        #endregion
        public DcmItem(bool alloc = true)
        {
            if (alloc)
            {
                SetPtr(dcmItem());
                Allocated = true;
            }
        }
        /// <summary>
        /// Wraps an existing pointer without setting Allocated, unlike the allocating constructor.
        /// </summary>
        public DcmItem(IntPtr item)
        {
            SetPtr(item);
        }
        ~DcmItem()
        {
            // Checking Allocated keeps wrappers of borrowed pointers from destroying native items
            // they do not own.
            if (Allocated)
            {
                dcmItem_Destructor(this);
            }
        }
        public UInt32 card()
        {
            return dcmItem_card(this);
        }

        /// <summary>
        /// num is not checked against card() here. Whatever pointer comes back, even zero, is
        /// wrapped as is. The DcmElement wrapper never frees it.
        /// </summary>
        public DcmElement getElement(UInt32 num)
        {
            DcmElement elem = new DcmElement();
            elem.SetPtr((dcmItem_getElement(this, num)));
            return elem;
        }

        /// <summary>
        /// Check if tag exists in this item
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool tagExists(DcmTagKey key, bool searchIntoSub = false)
        {
            // The tag is passed as its two 16-bit parts. searchIntoSub defaults to false, so
            // nested items are not searched unless asked.
            return dcmItem_tagExists(this, key.getGroup(), key.getElement(), searchIntoSub);
        }
        /// <summary>
        /// Check if tag exists in this item (doesn't count element with no value).
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool tagExistsWithValue(DcmTagKey key, bool searchIntoSub = false)
        {
            return dcmItem_tagExistsWithValue(this, key.getGroup(), key.getElement(), searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and returns it
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <param name="createCopy">create a copy of the element?</param>
        /// <returns>the element; throws if it is not found</returns>
        public DcmElement findAndGetElement(DcmTagKey key, bool searchIntoSub = false, bool createCopy = false)
        {
            IntPtr value = IntPtr.Zero;
            bool success = dcmItem_findAndGetElement(this, key.getGroup(), key.getElement(), ref value, searchIntoSub,
                createCopy);
            if (!success)
            {
                throw new ApplicationException(Dicom.GetStatusText());
            }

            DcmElement elem = new DcmElement();
            elem.SetPtr(value);
            return elem;
        }
        /// <summary>
        /// search for element <tagKey> and gets its string value
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>the string value; throws if it is not found</returns>
        public string findAndGetString(DcmTagKey key, bool searchIntoSub = false)
        {
            IntPtr value = IntPtr.Zero;

            bool success = dcmItem_findAndGetString(this, key.getGroup(), key.getElement(), ref value, searchIntoSub);
            if (!success)
            {
                throw new ApplicationException(Dicom.GetStatusText());
            }
            // PtrToStringAnsi copies the native string into a managed string right away and
            // returns null for a zero pointer.
            return Marshal.PtrToStringAnsi(value);
        }

        public string[] findAndGetStringArray(DcmTagKey key, bool searchIntoSub = false)
        {
            string value = findAndGetString(key, searchIntoSub);
            // Splits on the backslash that separates DICOM multi-values. For example, "1.5\2\3"
            // gives three entries, and an empty value gives one empty entry, not an empty array.
            return value.Split('\\');
        }

        /// <summary>
        /// search for element <tagKey> and gets its byte value <value> for the position <pos>
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint8(DcmTagKey key, ref byte value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint8(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its byte array value <value> 
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="value">array of values</param>
        /// <param name="count">size of the array</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint8Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint8Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its byte array value <value> 
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="value">array of values</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint8Array(DcmTagKey key, out byte[] value, bool searchIntoSub = false)
        {
            IntPtr ptr = IntPtr.Zero;
            uint count = 0;
            value = null;

            bool success = findAndGetUint8Array(key, ref ptr, ref count, searchIntoSub);
            if (success)
            {
                // count is the number of bytes to copy; a count of 0 gives an empty array.
                value = new byte[count];
                Marshal.Copy(ptr, value, 0, (int)count);
            }
            return success;
        }

        /// <summary>
        /// search for element <tagKey> and gets its UInt16 value <value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint16(DcmTagKey key, ref ushort value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint16(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its ushort array value <value> 
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="value">array of values</param>
        /// <param name="count">size of the array</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint16Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint16Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its ushort array value <value> 
        /// </summary>
        /// <param name="key">dicom tag</param>
        /// <param name="value">array of values</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint16Array(DcmTagKey key, out ushort[] value, bool searchIntoSub = false)
        {
            IntPtr ptr = IntPtr.Zero;
            uint count = 0;
            value = null;

            bool success = findAndGetUint16Array(key, ref ptr, ref count, searchIntoSub);
            if (success)
            {
                value = new ushort[count];
                // Marshal.Copy has no ushort[] overload. Casting through object lets the CLR treat
                // the ushort[] as short[], because both have 16-bit elements. The bits are kept,
                // so 65535 stays 65535 in value.
                Marshal.Copy(ptr, (short[])(object)value, 0, (int)count);
            }
            return success;
        }

        /// <summary>
        /// search for element <tagKey> and gets its negative UInt16 value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetSint16(DcmTagKey key, ref short value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetSint16(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its negative UInt16 array value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="count">size of the array</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetSint16Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetSint16Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its UInt16 array value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint16Array(DcmTagKey key, out short[] value, bool searchIntoSub = false)
        {
            IntPtr ptr = IntPtr.Zero;
            uint count = 0;
            value = null;

            bool success = findAndGetUint16Array(key, ref ptr, ref count, searchIntoSub);
            if (success)
            {
                // A count of 0 gives an empty array.
                value = new short[count];
                Marshal.Copy(ptr, value, 0, (int)count);
            }
            return success;
        }

        /// <summary>
        /// search for element <tagKey> and gets its UInt32 value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint32(DcmTagKey key, ref uint value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint32(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its UInt32 value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="count">count</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetUint32Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetUint32Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }


        /// <summary>
        /// search for element <tagKey> and gets its negative UInt32 value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetSint32(DcmTagKey key, ref int value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetSint32(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its negative UInt32 value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="count">count</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetSint32Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetSint32Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its Single value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetFloat32(DcmTagKey key, ref float value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetFloat32(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }
        /// <summary>
        /// search for element <tagKey> and gets its Single value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="count">size of the array, gets updated</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetFloat32Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetFloat32Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// search for element <tagKey> and gets its Double value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="pos">position</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetFloat64(DcmTagKey key, ref double value, uint pos = 0, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetFloat64(this, key.getGroup(), key.getElement(), ref value, pos, searchIntoSub);
        }

        /// <summary>
        /// value is assigned only when the call succeeds with a non-zero count. Otherwise the
        /// caller's array is left as it was, so an earlier result can survive a failed call.
        /// </summary>
        public bool findAndGetFloat64Array(DcmTagKey key, ref double[] value, bool searchIntoSub = false)
        {
            IntPtr ptr = IntPtr.Zero;
            uint count = 0;
            bool success = dcmItem_findAndGetFloat64Array(this, key.getGroup(), key.getElement(), ref ptr, ref count, searchIntoSub);
            if (success && count != 0)
            {
                value = new double[count];
                Marshal.Copy(ptr, value, 0, (int)count);
            }
            return success;
        }
        /// <summary>
        /// Reads the element as text and parses each entry instead of reading binary doubles. A
        /// missing tag throws from findAndGetString.
        /// </summary>
        public double[] findAndGetFloat64Array(DcmTagKey key, bool searchIntoSub = false)
        {
            string[] strings = findAndGetStringArray(key, searchIntoSub);
            double[] ret = new double[strings.Length];
            for (int i = 0; i < strings.Length; i++)
            {
                // Uses the invariant culture so "1.5" parses the same under any locale. An empty
                // entry or non-numeric text throws FormatException.
                ret[i] = double.Parse(strings[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            return ret;
        }
        /// <summary>
        /// search for element <tagKey> and gets its Double value<value> 
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value</param>
        /// <param name="count">size of the array. gets updated.</param>
        /// <param name="searchIntoSub">also search in subelements?</param>
        /// <returns>true on success</returns>
        public bool findAndGetFloat64Array(DcmTagKey key, ref IntPtr value, ref uint count, bool searchIntoSub = false)
        {
            return dcmItem_findAndGetFloat64Array(this, key.getGroup(), key.getElement(), ref value, ref count, searchIntoSub);
        }

        /// <summary>
        /// put the string value <value> in element <tagKey> and inserts it in the dataset
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertString(DcmTagKey key, string value, bool replaceOld = true)
        {
            // replaceOld defaults to true here, while insert defaults to false.
            return dcmItem_putAndInsertString(this, key.getGroup(), key.getElement(), value, replaceOld);
        }

        /// <summary>
        /// put the byte array value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="count">number of elements to save</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertUint8Array(DcmTagKey key, byte[] value, uint count, bool replaceOld = true)
        {
            // count, not value.Length, sets how many bytes are read. The marshaller passes the
            // array by pointer, so count must not exceed value.Length.
            return dcmItem_putAndInsertUint8Array(this, key.getGroup(), key.getElement(), value, count, replaceOld);
        }

        /// <summary>
        /// put the positive value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertUint16(DcmTagKey key, ushort value, uint pos = 0, bool replaceOld = true)
        {
            // pos is the zero-based index of the value to write, so a single value can be set
            // inside an existing multi-value element.
            return dcmItem_putAndInsertUint16(this, key.getGroup(), key.getElement(), value, pos, replaceOld);
        }

        /// <summary>
        /// put the positive value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="count">count of elements</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertUint16Array(DcmTagKey key, ushort[] value, uint count, bool replaceOld = true)
        {
            // count must not exceed value.Length, because the native side reads count elements
            // from the pinned array.
            return dcmItem_putAndInsertUint16Array(this, key.getGroup(), key.getElement(), value, count, replaceOld);
        }
        /// <summary>
        /// put the negative value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertSint16(DcmTagKey key, short value, uint pos = 0, bool replaceOld = true)
        {
            return dcmItem_putAndInsertSint16(this, key.getGroup(), key.getElement(), value, pos, replaceOld);
        }

        /// <summary>
        /// put the short array value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="count">count of elements</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertSint16Array(DcmTagKey key, short[] value, uint count, bool replaceOld = true)
        {
            // Same rule as the other array puts: count must not exceed value.Length.
            return dcmItem_putAndInsertSint16Array(this, key.getGroup(), key.getElement(), value, count, replaceOld);
        }

        /// <summary>
        /// put the positive value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertUint32(DcmTagKey key, uint value, uint pos = 0, bool replaceOld = true)
        {
            return dcmItem_putAndInsertUint32(this, key.getGroup(), key.getElement(), value, pos, replaceOld);

        }
        /// <summary>
        /// put the negative value <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertSint32(DcmTagKey key, int value, uint pos = 0, bool replaceOld = true)
        {
            return dcmItem_putAndInsertSint32(this, key.getGroup(), key.getElement(), value, pos, replaceOld);
        }
        /// <summary>
        /// put the <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertFloat32(DcmTagKey key, float value, uint pos = 0, bool replaceOld = true)
        {
            return dcmItem_putAndInsertFloat32(this, key.getGroup(), key.getElement(), value, pos, replaceOld);
        }

        /// <summary>
        /// put the <value> in element <tagKey> and inserts it in the dataset.
        /// </summary>
        /// <param name="key">tag</param>
        /// <param name="value">value to save</param>
        /// <param name="pos">zero based position from the array</param>
        /// <param name="replaceOld">replace existing value?</param>
        /// <returns>true on success</returns>
        public bool putAndInsertFloat64(DcmTagKey key, double value, uint pos = 0, bool replaceOld = true)
        {
            return dcmItem_putAndInsertFloat64(this, key.getGroup(), key.getElement(), value, pos, replaceOld);
        }


        /**
     *  insert element <elem> in this.
     *  @param elem    - element to be inserted
     *  @param replaceOld  - if this item already has an element with the same tag:
     *          true, replace old element, else leave old element  
     *  @param checkInsertOrder - slows down inserting (if true)
     *  @return true on success
     */
        public bool insert(DcmElement elem, bool replaceOld = false, bool checkInsertOrder = false)
        {
            // checkInsertOrder is passed through unchanged and defaults to false.
            bool bSuccess = dcmItem_insert(this, elem, replaceOld, checkInsertOrder);
            if (bSuccess)
            {
                // On success, ownership of the native element passes to this item. Clearing
                // Allocated keeps a wrapper whose finalizer checks the flag from destroying it a
                // second time. On failure the flag is left alone, so the caller still owns the
                // element.
                elem.Allocated = false;
            }

            return bSuccess;
        }

    };
}
