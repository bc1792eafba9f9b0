/*
 * Creates the files the tests read. It makes fresh temp folders, builds DICOM files from dump text
 * with the external dump2dcm tool, and builds image datasets in memory through libdcmd. Its save
 * and load helpers fail the test with the library's status text. Image fills the attributes that
 * the renderer and the query server need, and derives the pixel attributes from its arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using libdcmd;
using Xunit;

// native objects are shared by the whole process: one test at a time, so a forced GC meets no test half-way
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// DICOM files the tests write: from a dcmdump text through Debian's dump2dcm, or images through libdcmd.
/// </summary>
static class TestFiles
{
    /// <summary>
    /// Built once and reused for every image's pixel element.
    /// </summary>
    public static readonly DcmTagKey PixelData = new DcmTagKey(0x7FE0, 0x0010);

    public static string NewFolder()
    {
        // Each call makes a new folder, so files from different calls do not collide.
        return Directory.CreateTempSubdirectory("dicmdump-test").FullName;
    }

    public static string Run(string program, string arguments)
    {
        var info = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process process = Process.Start(info))
        {
            // Output and error are kept so a failing tool's messages appear in the assertion.
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, program + ": " + output);
            return output;
        }
    }

    /// <summary>writes a dcmdump text (Latin-1) into a DICOM file with dump2dcm</summary>
    public static string FromDump(string dump)
    {
        string dir = NewFolder();
        string text = Path.Combine(dir, "file.dump"), file = Path.Combine(dir, "file.dcm");
        // Encoded one byte per character, so accented Latin letters in a dump keep their
        // single-byte form.
        File.WriteAllBytes(text, Encoding.Latin1.GetBytes(dump));
        Run("dump2dcm", "+te -e \"" + text + "\" \"" + file + "\"");
        return file;
    }

    /// <summary>an image dataset: pixels as bytes (8 bit) or ushorts (16 bit)</summary>
    public static DcmFileFormat Image(string photometric, ushort rows, ushort columns, int frames, ushort bits, Array pixels,
        string patientID = "PID1", string studyUID = "1.2.826.0.1.3680043.2.1143.1")
    {
        DcmFileFormat file = new DcmFileFormat();
        DcmDataset ds = file.getDataset();
        ds.putAndInsertString(DcmTagKey.DCM_SOPClassUID, "1.2.840.10008.5.1.4.1.1.7");
        // The SOP instance UID is derived from the study UID and the arguments. For example, study
        // UID S with 2 rows, 1 frame and MONOCHROME2 gives S.2.1.11, since that name has 11
        // characters.
        ds.putAndInsertString(new DcmTagKey(0x0008, 0x0018), studyUID + "." + rows + "." + frames + "." + photometric.Length);
        ds.putAndInsertString(new DcmTagKey(0x0010, 0x0020), patientID);
        ds.putAndInsertString(new DcmTagKey(0x0010, 0x0010), "Name^" + patientID);
        ds.putAndInsertString(new DcmTagKey(0x0020, 0x000D), studyUID);
        ds.putAndInsertString(new DcmTagKey(0x0020, 0x000E), studyUID + ".1");
        ds.putAndInsertString(new DcmTagKey(0x0028, 0x0004), photometric);
        // RGB gets three samples per pixel, interleaved with planar configuration 0; every other
        // photometric value gets one.
        ds.putAndInsertUint16(DcmTagKey.DCM_SamplesPerPixel, (ushort)(photometric == "RGB" ? 3 : 1));
        if (photometric == "RGB")
        {
            ds.putAndInsertUint16(DcmTagKey.DCM_PlanarConfiguration, 0);
        }
        ds.putAndInsertUint16(new DcmTagKey(0x0028, 0x0010), rows);
        ds.putAndInsertUint16(new DcmTagKey(0x0028, 0x0011), columns);
        ds.putAndInsertString(new DcmTagKey(0x0028, 0x0008), frames.ToString());
        // Bits above 8 are stored in 16-bit words, so bits 12 gives 16 allocated, 12 stored and a
        // high bit of 11.
        ds.putAndInsertUint16(DcmTagKey.DCM_BitsAllocated, (ushort)(bits > 8 ? 16 : 8));
        ds.putAndInsertUint16(DcmTagKey.DCM_BitsStored, bits);
        ds.putAndInsertUint16(DcmTagKey.DCM_HighBit, (ushort)(bits - 1));
        ds.putAndInsertUint16(new DcmTagKey(0x0028, 0x0103), 0);
        if (pixels is byte[] bytes)
        {
            Assert.True(ds.putAndInsertUint8Array(PixelData, bytes, (uint)bytes.Length));
        }
        else
        {
            // Any array that is not a byte[] is cast to ushort[], and any other type throws here.
            ushort[] words = (ushort[])pixels;
            Assert.True(ds.putAndInsertUint16Array(PixelData, words, (uint)words.Length));
        }
        return file;
    }

    public static string Save(DcmFileFormat file, E_TransferSyntax xfer = E_TransferSyntax.EXS_LittleEndianExplicit)
    {
        string path = Path.Combine(NewFolder(), "image.dcm");
        // Each save goes to a new folder under the same file name.
        Assert.True(file.saveFile(path, xfer), Dicom.GetStatusText());
        return path;
    }

    public static DcmFileFormat Load(string path)
    {
        DcmFileFormat file = new DcmFileFormat();
        // Loads with the library's default arguments.
        Assert.True(file.loadFile(path), Dicom.GetStatusText());
        return file;
    }
}
