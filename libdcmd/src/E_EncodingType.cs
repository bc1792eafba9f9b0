/*
 * Chooses explicit-length or undefined-length encoding; saveFile defaults to undefined length.
 */
namespace libdcmd;

public enum E_EncodingType
{
    EET_ExplicitLength,
    EET_UndefinedLength
}
