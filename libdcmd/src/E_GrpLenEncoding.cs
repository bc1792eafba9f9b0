namespace libdcmd;


/// <summary>
/// Implicit values run from 0 to 3. EGL_noChange is 0, the default.
/// </summary>
public enum E_GrpLenEncoding
{
    EGL_noChange, // write group length if original dataset contained a group length for the group
    EGL_withoutGL, // never write group length  
    EGL_withGL, // always write group length 
    EGL_recalcGL // ignore existing group lengths, calculate correct ones and write them
}
