namespace libdcmd;


/// <summary>
/// Values are cast to uint and handed to native dcmVRWithEvr, so each number selects a native VR.
/// Renumbering or inserting a member changes which VR is built.
/// </summary>
public enum DcmEVR
{
    EVR_AE = 0, // Application Entity string, VL=16 byte max
    EVR_AS = 1, // Age String, VL=4 byte fix  
    EVR_AT = 2, // Attribute Tag (2 shorts)
    EVR_CS = 3, // Control String
    EVR_DA = 4, // Date String, VL=8 byte fix
    EVR_DS = 5, // Decimal String, VL=16 byte max
    EVR_DT = 6, // Date Time string, VL=54 byte max
    EVR_FL = 7, // Float Single, VL=4 byte fix
    EVR_FD = 8, // Float Double, VL=8 byte fix
    EVR_IS = 9, // Integer String, VL=12 byte max
    EVR_LO = 10, // Long String, VL= 64 byte max
    EVR_LT = 11, // Long Text, VL= max 10240 chars
    EVR_OB = 12, // Other Byte, VL= max 2^32-1 bytes (VR with 32-bit VL)
    EVR_OF = 13, // Other Float, VL= max 2^32-4 bytes (VR with 32-bit VL)
    EVR_OW = 14, // Other Word, VL= max 2^32-2 bytes (VR with 32-bit VL)
    EVR_PN = 15, // Person Name, VL= 64*5 byte max
    EVR_SH = 16, // Short String, VL= 16 byte max
    EVR_SL = 17, // Signed Long, VL= 4 byte fix
    EVR_SQ = 18, // Sequence of Items, VL=0xffffffff
    EVR_SS = 19, // Signed Short, VL= 2 byte fix
    EVR_ST = 20, // Short Text, VL= 1024 bytes max
    EVR_TM = 21, // Time String, VL= 16 byte max
    EVR_UI = 22, // Unique Idntifier String, VL= 64 byte max
    EVR_UL = 23, // Unsigned Long, VL= 4 byte fix
    EVR_US = 24, // Unsigned Short, VL= 2 byte fix
    EVR_UT = 25, // Unlimited Text, VL= max 2^32-1 bytes

// VRs moved from DicomObject
    EVR_ox = 26, // 'Other byte' (0x01..0xff) or 'other word' (0x0100..0xffff)
    /// <summary>
    /// Lower-case members from here on are internal VRs, not two-letter codes written to a stream.
    /// </summary>
    EVR_xs = 27, // signed short (-32768..32767)
    EVR_lt = 28, // less than (<)
    EVR_na = 29, // numeric array, signed or unsigned, floating point or integral

// rare special cases of internal VRs
    EVR_up = 30, // unsigned pointer value

// internal VRs for DICOM items
    EVR_item = 31, // DICOM item
    /// <summary>
    /// Values 31 to 38 name item and container kinds rather than element value types.
    /// </summary>
    EVR_metainfo = 32, // meta info group, file format
    EVR_dataset = 33, // content of a dataset, DICOMDIR or Sequence of Items
    EVR_fileFormat = 34, // DICOM file format, i.e. meta info followed by dataset
    EVR_dicomDir = 35, // DICOM directory
    EVR_dirRecord = 36, // item in a DICOM directory
    EVR_pixelSQ = 37, // encapsulated pixel data
    EVR_pixelItem = 38, // encapsulated pixel data item
    /// <summary>
    /// EVR_UNKNOWN and EVR_UN are distinct values and must not be merged.
    /// </summary>
    EVR_UNKNOWN = 39, // a VR which is not known to this application
    EVR_UN = 40, // a VR which is not known to have a real VR, delivered by the user, or
// is just unknown although this shouldn't happen really. Default VR for data dict.
    EVR_PixelData = 41,
    EVR_OverlayData = 42,
    /// <summary>
    /// Highest value is 43. A new member needs a number the native side also accepts.
    /// </summary>
    EVR_UNKNOWN2B = 43 // unknown VR with 2-byte length field
}
