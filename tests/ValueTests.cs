/*
 * Builds one file holding a value of each kind the library stores: strings, multi-valued decimal
 * strings, signed and unsigned 16- and 32-bit integers, 32- and 64-bit floats, and OB and OW
 * bytes. CheckValues reads every one of them back. The same check runs on the fresh dataset, on
 * files saved in explicit little and big endian, and on a bare dataset in implicit little endian,
 * so a value that changes on the way to disk and back fails. The remaining tests cover empty and
 * missing tags with their error status, release of dropped objects by finalizers, dictionary
 * lookups, byte swapping and logging. GC.KeepAlive keeps each file object reachable until the
 * checks on a dataset taken from it finish.
 */
using System;
using System.Globalization;
using System.IO;
using libdcmd;
using Xunit;

/// <summary>Job 8: look up and write values; job 9: save and read back; job 12: dictionary and utilities</summary>
public class ValueTests
{
    static readonly DcmTagKey PatientName = new DcmTagKey(0x0010, 0x0010);
    static readonly DcmTagKey Rows = new DcmTagKey(0x0028, 0x0010);
    static readonly DcmTagKey AcquisitionMatrix = new DcmTagKey(0x0018, 0x1310);     // US, VM 4
    static readonly DcmTagKey TagAngleSecondAxis = new DcmTagKey(0x0018, 0x9219);    // SS
    static readonly DcmTagKey VerticesOfTheRegion = new DcmTagKey(0x0028, 0x9503);   // SS, VM 2-2n
    static readonly DcmTagKey ValueMultiplicity = new DcmTagKey(0x0008, 0x0309);     // UL
    static readonly DcmTagKey ReferencePixelX0 = new DcmTagKey(0x0018, 0x6020);      // SL
    static readonly DcmTagKey BodyThickness = new DcmTagKey(0x0010, 0x9431);         // FL
    static readonly DcmTagKey TimeRange = new DcmTagKey(0x0008, 0x1163);             // FD
    static readonly DcmTagKey SliceThickness = new DcmTagKey(0x0018, 0x0050);        // DS
    static readonly DcmTagKey EncapsulatedDocument = new DcmTagKey(0x0042, 0x0011);  // OB
    static readonly DcmTagKey RedPaletteData = new DcmTagKey(0x0028, 0x1201);        // OW
    static readonly DcmTagKey ImageComments = new DcmTagKey(0x0020, 0x4000);         // LT
    static readonly string LongComment = new string('x', 300);

    /// <summary>
    /// Every put is asserted, so a failing put stops the test here rather than showing up later as
    /// a mismatch in CheckValues. The values sit at range edges: 65535 is the largest ushort, 70000
    /// needs more than 16 bits, and -100000 needs 32. 12.5f and 0.125 are exact in binary, so exact
    /// equality holds after a round trip.
    /// </summary>
    static DcmFileFormat BuildFile()
    {
        DcmFileFormat file = new DcmFileFormat();
        DcmDataset ds = file.getDataset();
        Assert.True(ds.putAndInsertString(DcmTagKey.DCM_SOPClassUID, "1.2.840.10008.5.1.4.1.1.7"));
        Assert.True(ds.putAndInsertString(new DcmTagKey(0x0008, 0x0018), "1.2.3.4.5.6"));
        Assert.True(ds.putAndInsertString(PatientName, "Doe^Jane"));
        // The backslash separates values, so this element holds two values, 1.25 and 2.5, as
        // CheckValues expects.
        Assert.True(ds.putAndInsertString(SliceThickness, "1.25\\2.5"));
        Assert.True(ds.putAndInsertString(ImageComments, LongComment));
        Assert.True(ds.putAndInsertUint16(Rows, 480));
        // The count argument matches the array length; zeros at both ends show that no leading or
        // trailing value is dropped.
        Assert.True(ds.putAndInsertUint16Array(AcquisitionMatrix, new ushort[] { 0, 256, 65535, 0 }, 4));
        Assert.True(ds.putAndInsertSint16(TagAngleSecondAxis, -45));
        Assert.True(ds.putAndInsertSint16Array(VerticesOfTheRegion, new short[] { -3, 7 }, 2));
        Assert.True(ds.putAndInsertUint32(ValueMultiplicity, 70000));
        Assert.True(ds.putAndInsertSint32(ReferencePixelX0, -100000));
        Assert.True(ds.putAndInsertFloat32(BodyThickness, 12.5f));
        Assert.True(ds.putAndInsertFloat64(TimeRange, 0.125));
        Assert.True(ds.putAndInsertUint8Array(TestFiles.PixelData, new byte[] { 1, 2, 3, 4 }, 4));
        // This OB element is built on its own and inserted, unlike the putAndInsert calls, so
        // inserting a ready-made element is covered too.
        DcmOtherByteOtherWord ob = new DcmOtherByteOtherWord(new DcmTag(EncapsulatedDocument));
        Assert.True(ob.putUint8Array(new byte[] { 0x25, 0x50, 0x44, 0x46 }, 4));
        Assert.True(ds.insert(ob));
        Assert.True(ds.putAndInsertUint16Array(RedPaletteData, new ushort[] { 0x5025, 0x4644 }, 2));
        return file;
    }

    /// <summary>
    /// Runs on the freshly built dataset and on every reloaded one, with the same expected values
    /// each time.
    /// </summary>
    static void CheckValues(DcmDataset ds)
    {
        Assert.Equal("Doe^Jane", ds.findAndGetString(PatientName));
        Assert.Equal(new[] { "1.25", "2.5" }, ds.findAndGetStringArray(SliceThickness));
        Assert.Equal(LongComment, ds.findAndGetString(ImageComments));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as decimal separator, so this checks that the string "1.25" still
        // parses to 1.25 under such a culture. The finally block restores the previous culture so
        // later tests are not affected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(new[] { 1.25, 2.5 }, ds.findAndGetFloat64Array(SliceThickness));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        ushort us = 0;
        Assert.True(ds.findAndGetUint16(Rows, ref us));
        Assert.Equal(480, us);
        Assert.True(ds.findAndGetUint16Array(AcquisitionMatrix, out ushort[] matrix));
        Assert.Equal(new ushort[] { 0, 256, 65535, 0 }, matrix);
        short ss = 0;
        Assert.True(ds.findAndGetSint16(TagAngleSecondAxis, ref ss));
        Assert.Equal(-45, ss);
        IntPtr ptr = IntPtr.Zero;
        uint count = 0;
        // The array getters return a pointer and a count, not a managed array; ReadInt16(ptr, 2)
        // reads the value at byte offset 2, i.e. index 1 times 2 bytes, which is 7.
        Assert.True(ds.findAndGetSint16Array(VerticesOfTheRegion, ref ptr, ref count));
        Assert.Equal(2u, count);
        Assert.Equal(7, System.Runtime.InteropServices.Marshal.ReadInt16(ptr, 2));
        uint ul = 0;
        Assert.True(ds.findAndGetUint32(ValueMultiplicity, ref ul));
        Assert.Equal(70000u, ul);
        // A single UL value read through the array getter gives count 1; ptr and count are reused
        // from the earlier call.
        Assert.True(ds.findAndGetUint32Array(ValueMultiplicity, ref ptr, ref count));
        Assert.Equal(1u, count);
        Assert.Equal(70000, System.Runtime.InteropServices.Marshal.ReadInt32(ptr));
        int sl = 0;
        Assert.True(ds.findAndGetSint32(ReferencePixelX0, ref sl));
        Assert.Equal(-100000, sl);
        float fl = 0;
        Assert.True(ds.findAndGetFloat32(BodyThickness, ref fl));
        Assert.Equal(12.5f, fl);
        double[] fd = null;
        Assert.True(ds.findAndGetFloat64Array(TimeRange, ref fd));
        Assert.Equal(new[] { 0.125 }, fd);
        Assert.True(ds.findAndGetUint8Array(TestFiles.PixelData, out byte[] pixels));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, pixels);
        // The wrapper starts empty and is pointed at elements already in the dataset through
        // SetPtr, so no new element is made; it is reused for both the OB and the OW element.
        DcmOtherByteOtherWord ob = new DcmOtherByteOtherWord();
        ob.SetPtr(ds.findAndGetElement(EncapsulatedDocument));
        byte[] pdf = null;
        Assert.True(ob.getUint8Array(ref pdf));
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46 }, pdf);
        ushort[] words = null;
        ob.SetPtr(ds.findAndGetElement(RedPaletteData));
        Assert.True(ob.getUint16Array(ref words));
        Assert.Equal(new ushort[] { 0x5025, 0x4644 }, words);
        byte[] bytes = new byte[4];
        // Big-endian order writes each 16-bit word high byte first: 0x5025 becomes 0x50, 0x25 and
        // 0x4644 becomes 0x46, 0x44.
        Assert.True(ob.getPartialValue(bytes, 0, 4, E_ByteOrder.EBO_BigEndian));
        Assert.Equal(new byte[] { 0x50, 0x25, 0x46, 0x44 }, bytes);
    }

    [Fact]
    public void PutValuesFindThemBackAndSaveInTwoTransferSyntaxes()
    {
        DcmFileFormat file = BuildFile();
        CheckValues(file.getDataset());

        string dir = TestFiles.NewFolder();
        string little = Path.Combine(dir, "little.dcm"), big = Path.Combine(dir, "big.dcm");
        Assert.True(file.saveFile(little, E_TransferSyntax.EXS_LittleEndianExplicit));
        // Explicit lengths, group lengths and padding; the 256 argument pads the file so its
        // length is a multiple of 256, which the next assertion checks.
        Assert.True(file.saveFile(big, E_TransferSyntax.EXS_BigEndianExplicit, E_EncodingType.EET_ExplicitLength,
            E_GrpLenEncoding.EGL_withGL, E_PaddingEncoding.EPD_withPadding, 256, 0));
        Assert.Equal(0, new FileInfo(big).Length % 256);

        // Each dataset reports the syntax it was saved in, while the meta header reports explicit
        // little endian for both files.
        foreach (var (path, xfer) in new[] { (little, E_TransferSyntax.EXS_LittleEndianExplicit), (big, E_TransferSyntax.EXS_BigEndianExplicit) })
        {
            DcmFileFormat read = TestFiles.Load(path);
            Assert.Equal(xfer, read.getDataset().getOriginalXfer());
            Assert.Equal(E_TransferSyntax.EXS_LittleEndianExplicit, read.getMetaInfo().getOriginalXfer());
            CheckValues(read.getDataset());
            GC.KeepAlive(read);
        }
        GC.KeepAlive(file);
    }

    [Fact]
    public void DatasetSavesAndLoadsWithoutMetaHeader()
    {
        DcmFileFormat file = BuildFile();
        string path = Path.Combine(TestFiles.NewFolder(), "dataset.dcm");
        // Saving the dataset alone writes no meta header, so the transfer syntax is given
        // explicitly again when loading.
        Assert.True(file.getDataset().saveFile(path, E_TransferSyntax.EXS_LittleEndianImplicit));
        DcmDataset ds = new DcmDataset();
        Assert.True(ds.loadFile(path, E_TransferSyntax.EXS_LittleEndianImplicit));
        Assert.Equal(E_TransferSyntax.EXS_LittleEndianImplicit, ds.getOriginalXfer());
        CheckValues(ds);
        GC.KeepAlive(file);
    }

    [Fact]
    public void MissingAndEmptyTags()
    {
        DcmDataset ds = new DcmDataset();
        // An empty string still creates the element, so tagExists is true but tagExistsWithValue
        // is false.
        Assert.True(ds.putAndInsertString(PatientName, ""));
        Assert.True(ds.tagExists(PatientName));
        Assert.False(ds.tagExistsWithValue(PatientName));
        Assert.False(ds.tagExists(Rows));

        ushort us = 7;
        // Getters that return a bool report failure through the return value and the last status.
        // Getters that return the value throw ApplicationException carrying the same text.
        Assert.False(ds.findAndGetUint16(Rows, ref us));
        Assert.Equal(OFStatus.OF_error, Dicom.GetStatus());
        Assert.Equal("Tag not found", Dicom.GetStatusText());
        var e = Assert.Throws<ApplicationException>(() => ds.findAndGetString(Rows));
        Assert.Equal("Tag not found", e.Message);
        Assert.Throws<ApplicationException>(() => ds.findAndGetElement(Rows));
        // Comparing a tag key with null must give false without throwing, from either side of the
        // operator.
        Assert.False(Rows == null);
        Assert.True(null != Rows);
        // a value of the wrong kind
        Assert.False(ds.putAndInsertUint16(PatientName, 1));
        Assert.Throws<ApplicationException>(() => ds.findAndGetElement(PatientName).getUint16());
    }

    /// <summary>
    /// Objects are made in a separate method so that no local in the test keeps them reachable once
    /// it collects. Several kinds are covered, including a dataset owned by a file and a pixel item
    /// holding data.
    /// </summary>
    static void CreateAndDrop()
    {
        new DcmDataset().putAndInsertString(PatientName, "Drop^Me");
        new DcmMetaInfo();
        new DcmItem();
        new DcmPixelItem(new DcmTag(0xFFFE, 0xE000)).putUint8Array(new byte[] { 1, 2 }, 2);
        new DcmOtherByteOtherWord(new DcmTag(EncapsulatedDocument));
        new DcmOffsetList();
        new DJ_RPLossy(75);
        new FINDResponse();
        new DicomImage(TestFiles.Image("MONOCHROME2", 2, 2, 1, 8, new byte[4]).getDataset(), E_TransferSyntax.EXS_LittleEndianExplicit).Dispose();
        new DcmFileFormat().getDataset().putAndInsertString(PatientName, "Drop^Me");
    }

    [Fact]
    public void ObjectsAreFreedOnceWhenTheGarbageCollectorRuns()
    {
        // The first collection runs finalizers, and the second collects what they released.
        // Building and reading a new file afterwards shows the library still works once every
        // dropped object has been freed.
        CreateAndDrop();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Equal("Doe^Jane", BuildFile().getDataset().findAndGetString(PatientName));
    }

    [Fact]
    public void DictionaryLookups()
    {
        // An unknown UID returns the given default, and an unknown name returns null.
        Assert.Equal("LittleEndianImplicit", Dicom.dcmFindNameOfUID("1.2.840.10008.1.2"));
        Assert.Equal("unknown", Dicom.dcmFindNameOfUID("1.2.3.999", "unknown"));
        Assert.Equal("1.2.840.10008.5.1.4.1.1.7", Dicom.dcmFindUIDFromName("SecondaryCaptureImageStorage"));
        Assert.Null(Dicom.dcmFindUIDFromName("NoSuchName"));
        Assert.True(Dicom.dcmIsaStorageSOPClassUID("1.2.840.10008.5.1.4.1.1.2"));
        Assert.False(Dicom.dcmIsaStorageSOPClassUID("1.2.840.10008.1.1"));
        Assert.Equal("CT", Dicom.dcmSOPClassUIDToModality("1.2.840.10008.5.1.4.1.1.2"));
        Assert.Equal("OT", Dicom.dcmSOPClassUIDToModality("1.2.3.999", "OT"));
    }

    [Fact]
    public void SwapBytesByValueWidth()
    {
        // Reverses each group of the given width in place. With width 2, 1,2 becomes 2,1. Width 4
        // then turns 2,1,4,3 into 3,4,1,2.
        byte[] value = { 1, 2, 3, 4, 5, 6, 7, 8 };
        Dicom.swapBytes(value, 2);
        Assert.Equal(new byte[] { 2, 1, 4, 3, 6, 5, 8, 7 }, value);
        Dicom.swapBytes(value, 4);
        Assert.Equal(new byte[] { 3, 4, 1, 2, 7, 8, 5, 6 }, value);
    }

    [Fact]
    public void LogMessagesReachTheLogFile()
    {
        string log = Path.Combine(TestFiles.NewFolder(), "dcmtk.log");
        // Logs at debug level while saving, and the finally block drops back to warnings so later
        // tests do not fill the log.
        Dicom.SetLogFile(log);
        Dicom.SetLogLevel(LogLevel.DEBUG_LOG_LEVEL);
        try
        {
            GC.KeepAlive(TestFiles.Save(BuildFile()));
        }
        finally
        {
            Dicom.SetLogLevel(LogLevel.WARN_LOG_LEVEL);
        }
        string text = File.ReadAllText(log);
        Assert.Contains(" DEBUG: ", text);
        // Without a multiline option, ^ anchors only at the start of the text, so this checks that
        // the first log line begins with a date and time.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d", text);
    }
}
