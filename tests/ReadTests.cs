/*
 * Checks reading a file that dump2dcm builds from dump text. The tests cover the meta header, an
 * ordered element walk, values of several VRs and a nested sequence. They also cover tag and VR
 * dictionary lookups and the refusal of a file that is not DICOM.
 */
using System.Collections.Generic;
using System.IO;
using libdcmd;
using Xunit;

/// <summary>Job 7: read a file and walk it; job 5: a file that is not DICOM</summary>
public class ReadTests
{
    /// <summary>
    /// Elements are written in a mixed order, and one sequence holds one item with one element. The
    /// dataset read back lists them in ascending tag order, which the indexes below depend on.
    /// </summary>
    const string Dump = @"
(0008,0005) CS [ISO_IR 100]
(0008,0016) UI =SecondaryCaptureImageStorage
(0008,0018) UI [1.2.3.4.5]
(0008,1110) SQ (Sequence with undefined length #=1)
  (fffe,e000) na (Item with undefined length #=1)
    (0008,1150) UI [1.2.3]
  (fffe,e00d) na (ItemDelimitationItem)
(fffe,e0dd) na (SequenceDelimitationItem)
(0010,0010) PN [Doe^John]
(0018,0088) DS [1.5\2.5]
(0020,9165) AT (0010,0020)
(0028,0010) US 512
(0018,9087) FD 0.25
";

    [Fact]
    public void LoadFileWalksMetaHeaderDatasetAndSequences()
    {
        DcmFileFormat file = TestFiles.Load(TestFiles.FromDump(Dump));
        DcmMetaInfo meta = file.getMetaInfo();
        DcmDataset ds = file.getDataset();

        Assert.Equal(E_TransferSyntax.EXS_LittleEndianExplicit, ds.getOriginalXfer());
        Assert.Equal("1.2.840.10008.1.2.1", meta.findAndGetString(DcmTagKey.DCM_TransferSyntaxUID));

        var tags = new List<string>();
        for (uint i = 0; i < ds.card(); i++)
        {
            DcmElement e = ds.getElement(i);
            // Each entry is the group and element in hex, the dictionary name and the VR name, for
            // example "0028,0010 Rows US".
            tags.Add(e.getGTag().ToString("X4") + "," + e.getETag().ToString("X4") + " " + e.getTag().getTagName() + " " + new DcmVR(e.getVR()).getVRName());
        }
        Assert.Equal(new[] {
            "0008,0005 SpecificCharacterSet CS", "0008,0016 SOPClassUID UI", "0008,0018 SOPInstanceUID UI",
            "0008,1110 ReferencedStudySequence SQ", "0010,0010 PatientName PN", "0018,0088 SpacingBetweenSlices DS",
            "0018,9087 DiffusionBValue FD", "0020,9165 DimensionIndexPointer AT", "0028,0010 Rows US" }, tags);

        // Indexes follow the sorted order: 4 is the name, 5 the two-valued DS, 6 the FD, 7 the AT
        // and 8 the US.
        Assert.Equal("Doe^John", ds.getElement(4).getOFString(64));
        // The multi-valued string keeps its backslash separator and reports a VM of 2.
        Assert.Equal("1.5\\2.5", ds.getElement(5).getOFStringArray(64));
        Assert.Equal(2u, ds.getElement(5).getVM());
        Assert.Equal(0.25, ds.getElement(6).getFloat64());
        DcmTagKey at = ds.getElement(7).getTagVal();
        // == compares group and element, not the wrapper objects.
        Assert.True(at == new DcmTagKey(0x0010, 0x0020));
        Assert.Equal((ushort)512, ds.getElement(8).getUint16());

        // Element 3 is the sequence; wrapping it gives the item count and item access.
        DcmSeqenceOfItem sq = new DcmSeqenceOfItem(ds.getElement(3));
        Assert.Equal(1u, sq.card());
        DcmItem item = sq.getItem(0);
        Assert.Equal(1u, item.card());
        Assert.Equal("1.2.3", item.getElement(0).getOFString(64));
        Assert.Equal("ReferencedSOPClassUID", item.getElement(0).getTag().getTagName());
        System.GC.KeepAlive(file);
    }

    [Fact]
    public void TagAndVRDictionary()
    {
        DcmTag tag = new DcmTag(0x0010, 0x0010);
        Assert.Equal(DcmEVR.EVR_PN, tag.getEVR());
        Assert.Equal("PN", tag.getVRName());
        Assert.Equal("PN", tag.getVR().getVRName());
        Assert.Equal("PatientName", new DcmTag(new DcmTagKey(0x0010, 0x0010)).getTagName());
        Assert.Equal("OW", new DcmTag(0x7FE0, 0x0010, new DcmVR("OW")).getVRName());
        // a VR that libdcmd's DcmEVR lacks (UC) is EVR_UNKNOWN
        Assert.Equal(DcmEVR.EVR_UNKNOWN, new DcmTag(0x0008, 0x0119).getEVR());
        Assert.Equal("UC", new DcmTag(0x0008, 0x0119).getVRName());
        // EVR_ox names OB as its valid VR.
        Assert.Equal("OB", new DcmVR(DcmEVR.EVR_ox).getValidVRName());
    }

    [Fact]
    public void FileThatIsNotDicomIsRefused()
    {
        string path = Path.Combine(TestFiles.NewFolder(), "notes.txt");
        File.WriteAllText(path, "This is not a DICOM file, just some text.\n");
        DcmFileFormat file = new DcmFileFormat();
        // loadFile on a text file returns false and leaves an error status with explaining text.
        Assert.False(file.loadFile(path));
        Assert.Equal(OFStatus.OF_error, Dicom.GetStatus());
        Assert.False(string.IsNullOrEmpty(Dicom.GetStatusText()));
    }
}
