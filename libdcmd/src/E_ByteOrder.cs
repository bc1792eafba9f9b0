namespace libdcmd;


/// <summary>
/// Explicit values. Zero means the byte order has not been determined.
/// </summary>
public enum E_ByteOrder
{
    /// indicates that no host byte order has already been found
    EBO_unknown = 0,
    EBO_LittleEndian = 1,
    EBO_BigEndian = 2
}
