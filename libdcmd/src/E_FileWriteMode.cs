/*
 * Enumerates file write modes, covering file format, dataset-only and meta-information handling.
 */
namespace libdcmd;


public enum E_FileWriteMode
{
    EWM_fileformat,
    EWM_dataset,
    EWM_updateMeta,
    EWM_createNewMeta,
    EWM_dontUpdateMeta
}
