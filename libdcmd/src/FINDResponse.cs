/*
 * Wraps a native response object and exposes the dataset it carries as a DcmDataset. When
 * constructed with alloc true, the wrapper creates the native object and destroys it in its
 * finalizer. With alloc false, a pointer attached through SetPtr is never destroyed here.
 */
using System;
using System.Runtime.InteropServices;


#pragma warning disable 1591 // no documntaion in extern code

namespace libdcmd
{
    public class FINDResponse
    {
        #region P/Invoke
        [DllImport("libdcmda.dll", EntryPoint = "dcmFINDResponse", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmFINDResponse();
        [DllImport("libdcmda.dll", EntryPoint = "dcmFINDResponse_Destructor", CharSet = CharSet.Ansi)]
        static extern void dcmFINDResponse_Destructor(IntPtr responses);
        [DllImport("libdcmda.dll", EntryPoint = "dcmFINDResponse_getDcmDataset", CharSet = CharSet.Ansi)]
        static extern IntPtr dcmFINDResponse_getDcmDataset(IntPtr responses);
        #endregion
        private IntPtr m_response;
        private bool m_alloc;

        /// <summary>
        /// With alloc false, m_response stays zero until SetPtr is called.
        /// </summary>
        public FINDResponse(bool alloc = true)
        {
            if (alloc) {
                m_response = dcmFINDResponse();
                m_alloc = true;
            }
        }
        ~FINDResponse()
        {
            if (m_alloc) {
                dcmFINDResponse_Destructor(m_response);
            }
        }
        public void SetPtr(IntPtr ptr)
        {
            this.m_response = ptr;
        }

        /// <summary>
        /// Each call builds a new DcmDataset wrapper. It is constructed with false and then pointed
        /// at the native dataset that the response returns.
        /// </summary>
        public DcmDataset getDcmDataset()
        {
            IntPtr res = dcmFINDResponse_getDcmDataset(m_response);

            var response = new DcmDataset(false);
            response.SetPtr(res);

            return response;
        }
    }
}
