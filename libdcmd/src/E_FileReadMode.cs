/*
 * Enumerates file read modes: auto-detection, dataset-only, file-only and meta-only.
 */
namespace libdcmd;


public enum E_FileReadMode
{
    ERM_autoDetect,
    ERM_dataset,
    ERM_fileOnly,
    ERM_metaOnly,
}
