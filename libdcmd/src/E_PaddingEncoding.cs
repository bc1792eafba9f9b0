/*
 * Gives the padding choices passed to saveFile, which defaults to EPD_noChange.
 */
namespace libdcmd;


public enum E_PaddingEncoding
{
    EPD_noChange,
    EPD_withoutPadding,
    EPD_withPadding
}
