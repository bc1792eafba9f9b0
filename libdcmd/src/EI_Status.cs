namespace libdcmd;


/// <summary>
/// Members count up from 0 in declared order. EIS_Normal is 0, and every later member marks an
/// error.
/// </summary>
public enum EI_Status
{
    EIS_Normal = 0, // normal
    EIS_NoDataDictionary, // error: no data dictionary loaded
    EIS_InvalidDocument, // error: invalid document, e.g. is no DICOM data stream
    EIS_MissingAttribute, // error: missing attribute in input document
    EIS_InvalidValue, // error: invalid value in input document
    EIS_NotSupportedValue, // error: other levels not supported yet
    EIS_MemoryFailure, // error: memory exhausted
    EIS_InvalidImage, // error: object parameters do not match image
    EIS_OtherError // error: unknown
}
