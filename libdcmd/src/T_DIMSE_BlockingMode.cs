/*
 * Selects blocking or nonblocking mode; blocking is value zero.
 */
namespace libdcmd;

public enum T_DIMSE_BlockingMode
{
    DIMSE_BLOCKING,
    DIMSE_NONBLOCKING
}
