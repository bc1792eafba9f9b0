/*
 * Wraps a native DICOM dataset object from libdcmda.dll for loading and saving files, reading the
 * original transfer syntax and choosing a representation. Each public method passes this wrapper
 * to a matching native function and returns that function's result. Passing the wrapper where an
 * IntPtr is expected relies on an implicit conversion inherited from DcmItem. The native object is
 * created in the constructor and is freed in the finalizer only when this wrapper allocated it.
 */
using System;
using System.Runtime.InteropServices;


namespace libdcmd;


public class DcmDataset : DcmItem
{
    #region DLL imports

    [DllImport("libdcmda.dll")]
    private static extern IntPtr dcmDataset();

    [DllImport("libdcmda.dll")]
    private static extern void dcmDataset_Destructor(IntPtr dataset);

    [DllImport("libdcmda.dll")]
    private static extern int dcmDataset_getOriginalXfer(IntPtr dataset);

    /// <summary>
    /// The native functions return a one-byte bool, so I1 marshalling is needed for false to read
    /// correctly as a failed call.
    /// </summary>
    [DllImport("libdcmda.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool dcmDataset_loadFile(IntPtr dataset, string fileName,
        E_TransferSyntax readXfer, E_GrpLenEncoding groupLength, UInt32 maxReadLength);

    [DllImport("libdcmda.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool dcmDataset_saveFile(IntPtr dataset, string fileName, E_TransferSyntax writeXfer,
        E_EncodingType encodingType, E_GrpLenEncoding groupLength,
        E_PaddingEncoding padEncoding, uint padLength, uint subPadLength);

    [DllImport("libdcmda.dll")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool dcmDataset_chooseRepresentation(IntPtr dataset, E_TransferSyntax repType,
        IntPtr repParam);
    #endregion


    /// <summary>
    /// The base is built with false so that only this constructor creates the native object. With
    /// alloc false, no object is created and Allocated stays unset, so the finalizer frees nothing.
    /// </summary>
    public DcmDataset(bool alloc = true) : base(false)
    {
        if (alloc)
        {
            SetPtr(dcmDataset());
            Allocated = true;
        }
    }

    ~DcmDataset()
    {
        if (Allocated)
        {
            dcmDataset_Destructor(this);
            Allocated = false;
        }
    }

    public E_TransferSyntax getOriginalXfer()
    {
        // The native integer is cast straight to the enum without a range check.
        return (E_TransferSyntax)dcmDataset_getOriginalXfer(this);
    }

    public bool loadFile(string fileName,
        E_TransferSyntax readXfer = E_TransferSyntax.EXS_Unknown,
        E_GrpLenEncoding groupLength = E_GrpLenEncoding.EGL_noChange,
        UInt32 maxReadLength = 4096)
    {
        return dcmDataset_loadFile(this, fileName, readXfer, groupLength, maxReadLength);
    }

    public bool saveFile(string fileName,
        E_TransferSyntax writeXfer = E_TransferSyntax.EXS_Unknown,
        E_EncodingType encodingType = E_EncodingType.EET_UndefinedLength,
        E_GrpLenEncoding groupLength = E_GrpLenEncoding.EGL_recalcGL,
        E_PaddingEncoding padEncoding = E_PaddingEncoding.EPD_noChange,
        uint padLength = 0,
        uint subPadLength = 0)
    {
        return dcmDataset_saveFile(this, fileName, writeXfer, encodingType, groupLength, padEncoding, padLength,
            subPadLength);
    }

    public bool chooseRepresentation(E_TransferSyntax repType, DcmRepresentationParameter repParam)
    {
        // repParam is passed as an IntPtr, so DcmRepresentationParameter must also convert
        // implicitly to IntPtr.
        return dcmDataset_chooseRepresentation(this, repType, repParam);
    }
}
