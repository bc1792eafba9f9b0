/*
 * Holds a native parameter pointer, set through the virtual SetPtr and converted implicitly to
 * IntPtr for native calls.
 */
using System;

namespace libdcmd
{
    public class DcmRepresentationParameter
    {
        IntPtr m_parameter;

        public static implicit operator IntPtr(DcmRepresentationParameter d)
        {
            return d.m_parameter;
        }

        public virtual void SetPtr(IntPtr ptr)
        {
            m_parameter = ptr;
        }
    }
}
