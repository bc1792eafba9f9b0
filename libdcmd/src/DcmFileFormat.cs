/*
 * Manages one native DICOM file object. The constructor creates it, loadFile and saveFile pass it
 * to the native reader and writer, and getMetaInfo and getDataset hand out wrappers for its parts.
 * Each wrapper is made on the first lookup that returns a non-zero pointer and is cached in a
 * field, so repeat calls return the same instance. The finalizer frees the native object only when
 * Allocated is set, which the constructor does when it creates the object.
 */
using System;

using System.Runtime.InteropServices;


namespace libdcmd
{
    /// <summary>
    /// Class for managing a DICOM file.
    /// </summary>
    public class DcmFileFormat: DcmSeqenceOfItem
    {
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmFileFormat();
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmFileFormat_Destructor(IntPtr file);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmFileFormat_getMetaInfo(IntPtr file);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmFileFormat_getDataset(IntPtr file);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmFileFormat_loadFile(IntPtr file, String fileName,
            E_TransferSyntax readXfer = E_TransferSyntax.EXS_Unknown, 
            E_GrpLenEncoding groupLength = E_GrpLenEncoding.EGL_noChange,
            uint maxReadLength = 4096,
            E_FileReadMode readMode = E_FileReadMode.ERM_autoDetect);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmFileFormat_saveFile(IntPtr file, String fileName,
            E_TransferSyntax writeXfer = E_TransferSyntax.EXS_Unknown,
            E_EncodingType encodingType= E_EncodingType.EET_UndefinedLength,
            E_GrpLenEncoding groupLength= E_GrpLenEncoding.EGL_recalcGL,
            E_PaddingEncoding padEncoding= E_PaddingEncoding.EPD_noChange,
            uint padLength = 0,
            uint subPadLength = 0,
            E_FileWriteMode writeMode= E_FileWriteMode.EWM_fileformat);

        /// <summary>
        /// Cached wrapper for the native dataset; it stays null until getDataset first gets a
        /// non-zero pointer.
        /// </summary>
        DcmDataset m_dset;
        DcmMetaInfo m_metainfo;
        
        /// <summary>
        /// 构造函数，
        /// 创建类的新实例。
        /// </summary>
        public DcmFileFormat(bool alloc = true)
        {
            // With alloc false, no native object is made and Allocated stays false, so the
            // finalizer frees nothing; a pointer must be attached through SetPtr before the other
            // methods have a native object to work on.
            if (alloc)
            {
                SetPtr(dcmFileFormat());
                Allocated = true;
            }
        }

        /// <summary>
        /// 析构函数，
        /// 释放本机对象。
        /// </summary>
        ~DcmFileFormat()
        {
            if (Allocated)
            {
                dcmFileFormat_Destructor(this);
            }
        }

        public DcmMetaInfo getMetaInfo()
        {
            // A cached wrapper is returned without asking the native side again.
            if(null != m_metainfo)
                return m_metainfo;
            IntPtr metainfo = dcmFileFormat_getMetaInfo(this);
            // On a zero pointer nothing is cached, so the method returns null and the next call
            // repeats the native lookup.
            if (metainfo != IntPtr.Zero)
            {
                // The wrapper is built with false and then given the pointer taken from this file
                // format, rather than a native object of its own.
                m_metainfo = new DcmMetaInfo(false);
                m_metainfo.SetPtr(metainfo);
            }

            return m_metainfo;
        }

        public DcmDataset getDataset()
        {
            if(null != m_dset)
                return m_dset;
            IntPtr dset = dcmFileFormat_getDataset(this);
            if(IntPtr.Zero != dset)
            {
                m_dset = new DcmDataset(false);
                m_dset.SetPtr(dset);
            }
            return m_dset;
        }

        public bool loadFile(String fileName,
            E_TransferSyntax readXfer = E_TransferSyntax.EXS_Unknown,
            E_GrpLenEncoding groupLength = E_GrpLenEncoding.EGL_noChange,
            uint maxReadLength = 4096,
            E_FileReadMode readMode = E_FileReadMode.ERM_autoDetect)
        {
            // The result comes straight from the native loader; no status detail is kept in this
            // class.
            return dcmFileFormat_loadFile(this, fileName, readXfer, groupLength, maxReadLength, readMode);
        }

        public bool saveFile(String fileName,
            E_TransferSyntax writeXfer = E_TransferSyntax.EXS_Unknown,
            E_EncodingType encodingType = E_EncodingType.EET_UndefinedLength,
            E_GrpLenEncoding groupLength = E_GrpLenEncoding.EGL_recalcGL,
            E_PaddingEncoding padEncoding = E_PaddingEncoding.EPD_noChange,
            uint padLength = 0,
            uint subPadLength = 0,
            E_FileWriteMode writeMode = E_FileWriteMode.EWM_fileformat)
        {
            return dcmFileFormat_saveFile(this, fileName, writeXfer, encodingType, groupLength, padEncoding, padLength, subPadLength, writeMode);
        }
    }
}
