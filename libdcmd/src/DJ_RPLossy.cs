/*
 * Wraps a native lossy representation parameter created with the given quality (90 by default),
 * hands its pointer to the base class and frees it in the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public class DJ_RPLossy: DcmRepresentationParameter
    {
        IntPtr m_lossy;
        bool m_alloc;

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmDJ_RPLossy(int aQuality);
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        static extern void dcmDJ_RPLossy_Destructor(IntPtr lossy);

        public static implicit operator IntPtr(DJ_RPLossy d)
        {
            return d.m_lossy;
        }

        public DJ_RPLossy(int aQuality = 90)
        {
            m_lossy = dcmDJ_RPLossy(aQuality);
            SetPtr(m_lossy);
            m_alloc = true;
        }

        ~DJ_RPLossy()
        {
            // m_alloc is set only after the native create call returns, so if that call throws,
            // the finalizer frees nothing.
            if (m_alloc)
            {
                dcmDJ_RPLossy_Destructor(m_lossy);
            }
        }
    }
}
