/*
 * Rebuilds the viewer's rows from a loaded file by walking the meta header and then the dataset.
 * It recurses into sequences, putting item rows one level deeper and the elements inside them two
 * levels deeper. The character set read from Specific Character Set is passed to every row. The
 * tests compare each row's columns joined with bars, the raw value bytes shown in the hex dump,
 * and person names decoded by character set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DicmDump;
using libdcmd;
using Xunit;

/// <summary>Jobs 1 and 2: the viewer's rows (DicomItem) as MainWindow.OpenFileEnd/AddList build them, and the bytes of a row</summary>
public class ViewerTests
{
    // MainWindow.AddList without the encapsulated pixel items
    static void AddList(List<DicomItem> list, DcmItem dcmitem, string[] charSet, int level)
    {
        for (uint i = 0; i < dcmitem.card(); i++)
        {
            DcmElement e = dcmitem.getElement(i);
            list.Add(new DicomItem(e, charSet, level));
            // A sequence element is wrapped to reach its items; each item gets its own row, and
            // its elements recurse two levels down, which shows as one dash per level in the
            // Description column.
            if (e.getVR() == DcmEVR.EVR_SQ)
            {
                DcmSeqenceOfItem sq = new DcmSeqenceOfItem(e);
                for (uint j = 0; j < sq.card(); j++)
                {
                    DcmItem it = sq.getItem(j);
                    list.Add(new DicomItem(it, level + 1));
                    AddList(list, it, charSet, level + 2);
                }
            }
        }
    }

    // MainWindow.OpenFileEnd: the character set, then the meta header and the dataset
    static List<DicomItem> Rows(DcmFileFormat file)
    {
        DcmDataset dataset = file.getDataset();
        string[] charSet = null;
        // charSet stays null when the tag is absent, and the same array is used for meta header
        // rows too.
        if (dataset.tagExists(DcmTagKey.DCM_SpecificCharacterSet, false))
        {
            charSet = dataset.findAndGetStringArray(DcmTagKey.DCM_SpecificCharacterSet, false);
        }
        var list = new List<DicomItem>();
        AddList(list, file.getMetaInfo(), charSet, 0);
        AddList(list, dataset, charSet, 0);
        return list;
    }

    static string Row(DicomItem row)
    {
        // Empty columns show as adjacent bars, as in the item and sequence rows.
        return string.Join("|", row.Group, row.Element, row.Description, row.VR, row.VM, row.Length, row.Value, row.Comment);
    }

    [Fact]
    public void RowsShowEveryElementInColumns()
    {
        DcmFileFormat file = TestFiles.Load(TestFiles.FromDump(@"
(0008,0005) CS [ISO_IR 100]
(0008,0016) UI =SecondaryCaptureImageStorage
(0008,1110) SQ (Sequence with undefined length #=1)
  (fffe,e000) na (Item with undefined length #=1)
    (0008,1150) UI [1.2.3]
  (fffe,e00d) na (ItemDelimitationItem)
(fffe,e0dd) na (SequenceDelimitationItem)
(0010,0010) PN [Müller^Hanna]
(0018,9087) FD 0.25\1.5
(0020,9165) AT (0010,0020)
(0028,0010) US 512
"));
        List<DicomItem> rows = Rows(file);
        string[] text = rows.Select(Row).ToArray();
        // The UID has 19 characters and is padded to the even length 20; the SOP Class UID given
        // by name in the dump resolves to 25 characters, padded to 26.
        Assert.Contains("0002|0010|TransferSyntaxUID|UI|1|20|1.2.840.10008.1.2.1|LittleEndianExplicit", text);
        Assert.Contains("0008|0016|SOPClassUID|UI|1|26|1.2.840.10008.5.1.4.1.1.7|SecondaryCaptureImageStorage", text);
        // The rows after the sequence follow in walk order: the sequence row has undefined length
        // shown as $FFFFFFFF, then the item row, then the item's element.
        int sq = Array.FindIndex(text, t => t.StartsWith("0008|1110|"));
        Assert.Equal("0008|1110|ReferencedStudySequence|SQ|1|$FFFFFFFF||", text[sq]);
        Assert.Equal("FFFE|E000|-Item|||||", text[sq + 1]);
        Assert.Equal("0008|1150|--ReferencedSOPClassUID|UI|1|6|1.2.3|", text[sq + 2]);
        Assert.Contains("0010|0010|PatientName|PN|1|12|Müller^Hanna|", text);
        Assert.Contains("0018|9087|DiffusionBValue|FD|2|16|0.25\\1.5|", text);
        Assert.Contains("0020|9165|DimensionIndexPointer|AT|1|4|(0010,0020)|", text);
        Assert.Contains("0028|0010|Rows|US|1|2|512|", text);

        // listView1_SelectionChanged: the value's bytes for the hex dump
        DcmElement name = rows.First(r => r.Group == "0010" && r.Element == "0010").GetElement();
        // The buffer is sized by the element's length field. Rows holds 512, which in little
        // endian is 0x00, 0x02. The item row has no element, so GetElement returns null.
        byte[] bytes = new byte[name.getLengthField()];
        Assert.True(name.getPartialValue(bytes, 0, (uint)bytes.Length, E_ByteOrder.EBO_LittleEndian));
        Assert.Equal(Encoding.Latin1.GetBytes("Müller^Hanna"), bytes);
        DcmElement us = rows.First(r => r.Group == "0028" && r.Element == "0010").GetElement();
        bytes = new byte[us.getLengthField()];
        Assert.True(us.getPartialValue(bytes, 0, (uint)bytes.Length, E_ByteOrder.EBO_LittleEndian));
        Assert.Equal(new byte[] { 0x00, 0x02 }, bytes);
        Assert.Null(rows[sq + 1].GetElement());
        GC.KeepAlive(file);
    }

    [Fact]
    public void PersonNameIsDecodedByItsCharacterSet()
    {
        DcmFileFormat file = TestFiles.Load(TestFiles.FromDump(
            "(0008,0005) CS [\\ISO 2022 IR 87]\n(0010,0010) PN [Yamada^Tarou=\u001b$B;3ED\u001b(B^\u001b$BB@O:\u001b(B]\n"));
        // The leading backslash makes the first character set value empty, so the name's groups
        // after the equals sign are decoded with ISO 2022 IR 87.
        DicomItem name = Rows(file).First(r => r.Description == "PatientName");
        Assert.Equal("Yamada^Tarou=山田^太郎", name.Value);
        GC.KeepAlive(file);
        // ISO 2022 IR 138 is Hebrew, not ISO 2022 IR 13 (Japanese); the Latin-1 dump writes the ISO-8859-8 bytes
        file = TestFiles.Load(TestFiles.FromDump("(0008,0005) CS [ISO 2022 IR 138]\n(0010,0010) PN [Levi=\u00EC\u00E5\u00E9]\n"));
        Assert.Equal("Levi=לוי", Rows(file).First(r => r.Description == "PatientName").Value);
        GC.KeepAlive(file);
    }
}
