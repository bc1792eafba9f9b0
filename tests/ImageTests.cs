/*
 * Checks rendering through DicomImage on images written by TestFiles: an 8-bit and a 12-bit
 * monochrome image, an RGB image, a dataset with no pixel data and a JPEG-compressed image. Each
 * test opens the saved file, checks status and geometry, sets a window from the dataset and
 * compares the rendered buffer with the pixels written. The helpers keep one order: load, build
 * the image over the dataset's original transfer syntax, set the window, then read frames.
 * GC.KeepAlive(file) at each test's end keeps the file wrapper reachable while the image and
 * dataset made from it are still in use.
 */
using System;
using libdcmd;
using Xunit;

/// <summary>Jobs 3, 4, 5 and 11: render images as MainWindow.OpenFileThread/OpenFileEnd/SetFrame do; job 10: compression</summary>
public class ImageTests
{
    // OpenFileThread: DcmFileFormat.loadFile, then DicomImage over the dataset and its original transfer syntax
    static DicomImage Open(string path, out DcmFileFormat file)
    {
        file = new DcmFileFormat(true);
        // The assertion stops the test here if the file cannot be parsed, before any image is
        // built.
        Assert.True(file.loadFile(path, E_TransferSyntax.EXS_Unknown, E_GrpLenEncoding.EGL_noChange, 4096, E_FileReadMode.ERM_autoDetect));
        DcmDataset dataset = file.getDataset();
        return new DicomImage(dataset, dataset.getOriginalXfer(), 0, 0, 0);
    }

    // OpenFileEnd: the window from the dataset, or 128/256 when it has none
    static void SetWindow(DicomImage image, DcmDataset dataset)
    {
        double center = 0, width = 0;
        // An absent tag leaves the value at 0, so a dataset without window tags ends with both
        // values at 0.
        dataset.findAndGetFloat64(DcmTagKey.DCM_WindowCenter, ref center, 0, false);
        dataset.findAndGetFloat64(DcmTagKey.DCM_WindowWidth, ref width, 0, false);
        // Both at 0 selects the default window. The 8-bit test has no window tags and gets center
        // 128 and width 256, while the 12-bit test keeps 2048 and 4096.
        if (center == 0 && width == 0)
        {
            center = 128.0;
            width = 256.0;
        }
        Assert.NotEqual(0, image.setWindow(center, width));
    }

    // AddList: the pixel data element, and its encapsulated items when there are any
    static DcmPixelSequence Encapsulated(DcmDataset dataset)
    {
        for (uint i = 0; i < dataset.card(); i++)
        {
            DcmElement e = dataset.getElement(i);
            // Only (7FE0,0010) counts, and the loop ends at the first match.
            if (e.getGTag() == 0x7FE0 && e.getETag() == 0x0010)
            {
                DcmPixelSequence seq = null;
                // Returns null when the element has no encapsulated form, as for native pixel
                // data. Reaching the end of the dataset without the element throws instead.
                return new DcmPixelData(e).getEncapsulatedRepresentation(dataset.getOriginalXfer(), new DcmRepresentationParameter(), out seq) ? seq : null;
            }
        }
        throw new Exception("no pixel data");
    }

    [Fact]
    public void Monochrome8BitWithDefaultWindow()
    {
        byte[] pixels = { 0, 16, 32, 48, 64, 80, 96, 112, 128, 144, 160, 176, 192, 208, 224, 255 };
        DicomImage image = Open(TestFiles.Save(TestFiles.Image("MONOCHROME2", 4, 4, 1, 8, pixels)), out DcmFileFormat file);
        Assert.Equal(EI_Status.EIS_Normal, image.getStatus());
        Assert.Equal(EP_Interpretation.EPI_Monochrome2, image.getPhotometricInterpretation());
        Assert.Equal(4u, image.getWidth());
        Assert.Equal(4u, image.getHeight());
        Assert.Equal(1u, image.getFrameCount());
        SetWindow(image, file.getDataset());
        byte[] data = new byte[16];
        // With the default 128/256 window the 8-bit values come back unchanged, so the output
        // equals the input byte for byte.
        Assert.NotEqual(0, image.getOutputData(ref data, 8, 0, 0));
        Assert.Equal(pixels, data);
        // native pixel data has no encapsulated items
        Assert.Null(Encapsulated(file.getDataset()));
        GC.KeepAlive(file);
    }

    [Fact]
    public void Monochrome16BitFramesWithTheirWindow()
    {
        ushort[] pixels = { 0, 1000, 2000, 4095, 10, 20, 30, 40, 4095, 3000, 2048, 1 };
        DcmFileFormat source = TestFiles.Image("MONOCHROME2", 2, 2, 3, 12, pixels);
        source.getDataset().putAndInsertString(DcmTagKey.DCM_WindowCenter, "2048");
        source.getDataset().putAndInsertString(DcmTagKey.DCM_WindowWidth, "4096");
        DicomImage image = Open(TestFiles.Save(source), out DcmFileFormat file);
        Assert.Equal(EI_Status.EIS_Normal, image.getStatus());
        // Three frames of 2×2 12-bit values, stored in 16-bit words.
        Assert.Equal(3u, image.getFrameCount());
        SetWindow(image, file.getDataset());
        for (uint frame = 0; frame < 3; frame++)
        {
            short[] data = new short[4];
            // Frame f covers pixels 4f to 4f+3, so frame 1 must give 10, 20, 30, 40. The shorts
            // are cast to ushort before comparing.
            Assert.NotEqual(0, image.getOutputData(ref data, 12, frame, 0));
            Assert.Equal(pixels[(int)(4 * frame)..(int)(4 * frame + 4)], Array.ConvertAll(data, v => (ushort)v));
        }
        GC.KeepAlive(file);
    }

    [Fact]
    public void RgbGivesItsRgbBytes()
    {
        // Four pixels of three interleaved samples each: pure red, green and blue, then 10/20/30.
        byte[] pixels = { 255, 0, 0, 0, 255, 0, 0, 0, 255, 10, 20, 30 };
        DicomImage image = Open(TestFiles.Save(TestFiles.Image("RGB", 2, 2, 1, 8, pixels)), out DcmFileFormat file);
        Assert.Equal(EI_Status.EIS_Normal, image.getStatus());
        Assert.Equal(EP_Interpretation.EPI_RGB, image.getPhotometricInterpretation());
        byte[] data = new byte[12];
        Assert.NotEqual(0, image.getOutputData(ref data, 8, 0, 0));
        Assert.Equal(pixels, data);
        GC.KeepAlive(file);
    }

    [Fact]
    public void DatasetWithoutPixelDataIsNoImage()
    {
        string path = TestFiles.FromDump("(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3]\n(0010,0010) PN [No^Image]\n");
        DicomImage image = Open(path, out DcmFileFormat file);
        // The image is still built, and the failure shows only in its status.
        Assert.NotEqual(EI_Status.EIS_Normal, image.getStatus());
        Assert.Equal("Missing attribute", DicomImage.getString(image.getStatus()));
        GC.KeepAlive(file);
    }

    [Fact]
    public void JpegCompressedImageIsEncapsulatedAndDecoded()
    {
        byte[] pixels = new byte[16 * 16];
        for (int i = 0; i < pixels.Length; i++)
        {
            // Each row repeats 0, 16, ..., 240; for example, i = 17 gives 1 × 16 = 16.
            pixels[i] = (byte)(i % 16 * 16);
        }
        DcmFileFormat source = TestFiles.Image("MONOCHROME2", 16, 16, 1, 8, pixels);
        // Codecs are registered before chooseRepresentation and unregistered in finally, so the
        // registration does not outlive this test.
        Dicom.RegisterCodec();
        try
        {
            Assert.True(source.getDataset().chooseRepresentation(E_TransferSyntax.EXS_JPEGProcess1TransferSyntax, new DJ_RPLossy(90)), Dicom.GetStatusText());
            string path = TestFiles.Save(source, E_TransferSyntax.EXS_JPEGProcess1TransferSyntax);

            // the image first, then the list, as OpenFileThread and OpenFileEnd do
            DicomImage image = Open(path, out DcmFileFormat file);
            Assert.Equal(EI_Status.EIS_Normal, image.getStatus());
            Assert.Equal(E_TransferSyntax.EXS_JPEGProcess1TransferSyntax, file.getDataset().getOriginalXfer());
            DcmPixelSequence seq = Encapsulated(file.getDataset());
            Assert.True(seq != null, Dicom.GetStatusText());
            // Item 0 is the offset table and item 1 the single fragment holding the JPEG stream,
            // which must start with the FF D8 start marker.
            Assert.Equal(2u, seq.card());   // offset table and one fragment
            Assert.True(seq.getItem(out DcmPixelItem item, 1));
            byte[] start = new byte[2];
            item.getPartialValue(start, 0, 2, E_ByteOrder.EBO_LittleEndian);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, start);
            Assert.False(seq.getItem(out item, 2));

            Assert.Equal(16u, image.getWidth());
            Assert.Equal(16u, image.getHeight());
            SetWindow(image, file.getDataset());
            byte[] data = new byte[pixels.Length];
            Assert.NotEqual(0, image.getOutputData(ref data, 8, 0, 0));
            for (int i = 0; i < data.Length; i++)
            {
                // Lossy coding lets each value drift by up to 12, clamped to 0..255. For example,
                // 240 must land in 228..252 and 0 in 0..12.
                Assert.InRange(data[i], Math.Max(0, pixels[i] - 12), Math.Min(255, pixels[i] + 12));
            }
            GC.KeepAlive(file);

            // without the codecs the compressed frame can't be decoded
            Dicom.UnregisterCodec();
            // The file is opened again after unregistering, so decoding now fails and
            // getOutputData returns 0.
            Assert.Equal(0, Open(path, out file).getOutputData(ref data, 8, 0, 0));
            GC.KeepAlive(file);
        }
        finally
        {
            // Runs even when an assertion above fails, so a later test never sees the codecs this
            // one registered.
            Dicom.UnregisterCodec();
        }
    }
}
