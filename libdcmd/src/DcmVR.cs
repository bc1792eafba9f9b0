/*
 * Wraps a native value representation object, created empty, from a DcmEVR code or from a VR name,
 * and copies its name strings back into managed strings. Every constructor that creates a native
 * object sets m_alloc, and the finalizer checks it before calling the native destructor.
 */
using System;
using System.Runtime.InteropServices;


namespace libdcmd;


public class DcmVR
{
    #region DLL imports

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmVR();

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmVRWithEvr(uint evr);

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmVRWithName(string vrName);

    [DllImport("libdcmda.dll")]
    private static extern void dcmVR_Destructor(IntPtr vr);

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmVR_getVRName(IntPtr vr);

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmVR_getValidVRName(IntPtr vr);

    #endregion

    private IntPtr m_vr;
    private bool m_alloc;

    public static implicit operator IntPtr(DcmVR d)
    {
        return d.m_vr;
    }

    /// <summary>
    /// Each conversion creates a new native object, which is freed later by that wrapper's
    /// finalizer.
    /// </summary>
    public static implicit operator DcmVR(DcmEVR evr)
    {
        return new DcmVR(evr);
    }


    public DcmVR(bool alloc = true)
    {
        if (alloc)
        {
            m_vr = dcmVR();
            m_alloc = true;
        }
    }

    public DcmVR(DcmEVR evr)
    {
        m_vr = dcmVRWithEvr((uint)evr);
        m_alloc = true;
    }

    public DcmVR(string vrName)
    {
        m_vr = dcmVRWithName(vrName);
        m_alloc = true;
    }

    ~DcmVR()
    {
        if (m_alloc)
        {
            dcmVR_Destructor(this.m_vr);
        }
    }

    /// <summary>
    /// m_alloc is left unchanged, so whether the finalizer destroys this pointer depends only on
    /// how the wrapper was constructed.
    /// </summary>
    public void SetPtr(IntPtr ptr)
    {
        m_vr = ptr;
    }

    public String getVRName()
    {
        return Marshal.PtrToStringAnsi(dcmVR_getVRName(m_vr));
    }

    public String getValidVRName()
    {
        return Marshal.PtrToStringAnsi(dcmVR_getValidVRName(m_vr));
    }
}
