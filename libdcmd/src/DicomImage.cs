/*
 * Builds a native renderer over a DICOM object and reads back its status, photometric
 * interpretation, size, frame count and rendered pixels. The caller constructs it, checks
 * getStatus, may set a window, and then fills caller-owned buffers frame by frame with
 * getOutputData. The native image is released either by Dispose or by the finalizer, and m_alloc
 * makes that release happen once.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    /// <summary>
    /// wrapper for DicomImage: renders the pixel data of a DICOM object
    /// </summary>
    public class DicomImage : IDisposable
    {
        #region DLL imports
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmDicomImage(IntPtr obj, E_TransferSyntax xfer, uint flags, uint fstart, uint fcount);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmDicomImage_Destructor(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern EI_Status dcmDicomImage_getStatus(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmDicomImage_getString(EI_Status status);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern EP_Interpretation dcmDicomImage_getPhotometricInterpretation(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern uint dcmDicomImage_getWidth(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern uint dcmDicomImage_getHeight(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern uint dcmDicomImage_getFrameCount(IntPtr image);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern int dcmDicomImage_setWindow(IntPtr image, double center, double width);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern int dcmDicomImage_getOutputData(IntPtr image, byte[] buffer, uint size, int bits, uint frame, int planar);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern int dcmDicomImage_getOutputData(IntPtr image, short[] buffer, uint size, int bits, uint frame, int planar);
        #endregion

        private IntPtr m_image;
        /// <summary>
        /// Cleared by Dispose so the finalizer does not release the native image a second time.
        /// </summary>
        private bool m_alloc;

        public static implicit operator IntPtr(DicomImage d)
        {
            return d.m_image;
        }

        /// <summary>
        /// flags, fstart and fcount pass through unchanged; the tests use 0 for all three. A
        /// dataset with no pixel data still yields an instance, whose getStatus is then not
        /// EIS_Normal.
        /// </summary>
        public DicomImage(DcmObject obj, E_TransferSyntax xfer, uint flags = 0, uint fstart = 0, uint fcount = 0)
        {
            m_image = dcmDicomImage(obj, xfer, flags, fstart, fcount);
            m_alloc = true;
        }

        ~DicomImage()
        {
            if (m_alloc)
            {
                dcmDicomImage_Destructor(m_image);
            }
        }

        /// <summary>
        /// frees the native image now, not when the finalizer runs
        /// </summary>
        public void Dispose()
        {
            if (m_alloc)
            {
                dcmDicomImage_Destructor(m_image);
                m_alloc = false;
            }
            // Runs even when nothing is left to release, so a disposed instance is never
            // finalized.
            GC.SuppressFinalize(this);
        }

        public EI_Status getStatus()
        {
            return dcmDicomImage_getStatus(m_image);
        }

        public static String getString(EI_Status status)
        {
            // Converts the native ANSI text for a status into a managed string. For example, the
            // text for a dataset without pixel data is "Missing attribute".
            return Marshal.PtrToStringAnsi(dcmDicomImage_getString(status));
        }

        public EP_Interpretation getPhotometricInterpretation()
        {
            return dcmDicomImage_getPhotometricInterpretation(m_image);
        }

        public uint getWidth()
        {
            return dcmDicomImage_getWidth(m_image);
        }

        public uint getHeight()
        {
            return dcmDicomImage_getHeight(m_image);
        }

        public uint getFrameCount()
        {
            return dcmDicomImage_getFrameCount(m_image);
        }

        /// <summary>
        /// The tests treat a nonzero result as success.
        /// </summary>
        public int setWindow(double center, double width)
        {
            return dcmDicomImage_setWindow(m_image, center, width);
        }

        public int getOutputData(ref byte[] buffer, int bits, uint frame, int planar)
        {
            // The size is the buffer length in bytes, and buffer must be non-null because its
            // Length is read first. A nonzero result means the frame was written; the result is 0
            // when, for example, compressed pixels cannot be decoded.
            return dcmDicomImage_getOutputData(m_image, buffer, (uint)buffer.Length, bits, frame, planar);
        }

        public int getOutputData(ref short[] buffer, int bits, uint frame, int planar)
        {
            // size is in bytes, two per short, so a 4-element buffer is reported as 8 bytes.
            // Values come back as signed shorts, so unsigned results above 32767 read as negative
            // until they are cast back to ushort.
            return dcmDicomImage_getOutputData(m_image, buffer, (uint)buffer.Length * 2, bits, frame, planar);
        }
    }
}
