namespace libdcmd
{
    /// <summary>
    /// The DcmElement object for all Pixel Data elements.
    /// </summary>
    public class DcmPolymorphOBOW : DcmOtherByteOtherWord
    {
        /// <summary>
        /// Adds no state of its own; all behaviour comes from DcmOtherByteOtherWord.
        /// </summary>
        public DcmPolymorphOBOW()
        {
        }
        ~DcmPolymorphOBOW()
        {
        }
    }
}
