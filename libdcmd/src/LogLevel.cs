/*
 * Log levels sit 10000 apart, rising from trace at zero to fatal.
 */
namespace libdcmd;


public enum LogLevel
{
    TRACE_LOG_LEVEL = 0,
    DEBUG_LOG_LEVEL = 10000,
    INFO_LOG_LEVEL = 20000,
    WARN_LOG_LEVEL = 30000,
    ERROR_LOG_LEVEL = 40000,
    FATAL_LOG_LEVEL = 50000
}
