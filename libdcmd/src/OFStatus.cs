/*
 * Status codes: zero is ok, and nonzero values mark error or failure.
 */
namespace libdcmd;


public enum OFStatus
{
    OF_ok = 0,
    OF_error = 1,
    OF_failure = 2
}
