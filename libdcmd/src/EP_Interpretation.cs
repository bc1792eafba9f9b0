/*
 * Enumerates photometric interpretation values, plus unknown and missing cases, numbered from
 * zero.
 */
namespace libdcmd;


public enum EP_Interpretation
{
    EPI_Unknown,
    EPI_Missing,
    EPI_Monochrome1,
    EPI_Monochrome2,
    EPI_PaletteColor,
    EPI_RGB,
    EPI_HSV,
    EPI_ARGB,
    EPI_CMYK,
    EPI_YBR_Full,
    EPI_YBR_Full_422,
    EPI_YBR_Partial_422
}
