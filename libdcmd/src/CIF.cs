namespace libdcmd
{
    /// <summary>
    /// Class that correspond to DicomImage source code
    /// </summary>

    public class CIF
    {
        /// <summary>
        /// pixel data should always be returned with 0028,0006 == 0000H, even if the
        /// original file had 0028,0006 == FFFFH.  Do not ship with this flag set!!!
        /// </summary>
        public const uint AcrNemaCompatibility = 0x0001;

        /// <summary>
        /// the DICOM standard mandates that the palette attribute tags cannot have
        /// a value of 0, however old ACR-NEMA images may have this value. This
        /// flag enables a workaround for this illegal image format.
        /// </summary>
        public const uint WrongPaletteAttributeTags = 0x0002;

        /// <summary>
        /// enable (TRUE) or disable (FALSE) pixel data detach option.
        /// </summary>
        public const uint MayDetachPixelData = 0x0004;

        /// <summary>
        /// use presentation state
        /// </summary>
        public const uint UsePresentationState = 0x0008;

        /// <summary>
        /// keep YCbCr color model
        /// </summary>
        public const uint KeepYCbCrColorModel = 0x0010;

        /// <summary>
        /// take over dataset instead of duplicating it.
        /// </summary>
        public const uint TakeOverExternalDataset = 0x0020;

        /// <summary>
        /// ignore modality transformation
        /// </summary>
        public const uint IgnoreModalityTransformation = 0x0040;

        /// <summary>
        /// ignore bit depth of modality lut
        /// </summary>
        public const uint IgnoreModalityLutBitDepth = 0x0080;

        /// <summary>
        /// check modality lut for consistency
        /// </summary>
        public const uint CheckLutBitDepth = 0x0100;

        /// <summary>
        /// required pixel range is <MinValue(), MaxValue()>
        /// </summary>
        public const uint UseAbsolutePixelRange = 0x0200;

        /// <summary>
        /// the pixel data is used in a read-only manner, hence DicomImage
        /// will not have to keep the imported pixel data in memory.
        /// </summary>
        public const uint UsePartialAccessToPixelData = 0x0400;

        /// <summary>
        /// ignore all available presentation but compute the complete image.
        /// </summary>
        public const uint DecompressCompletePixelData = 0x0800;

        /// <summary>
        /// hide embedded image overlay used for rendering and calculations
        /// </summary>
        public const uint NeverAccessEmbeddedOverlays = 0x1000;
    }
}
