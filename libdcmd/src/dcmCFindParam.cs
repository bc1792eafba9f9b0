/*
 * Holds the settings passed by reference to the native C-FIND call. The fields are marshalled in
 * declaration order, so reordering them shifts the offsets the native side reads; init supplies
 * the defaults.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public struct dcmCFindParam
    {
        public int opt_acse_timeout;
        public int opt_maxReceivePDULength;

        public string opt_ourTitle; /* default */
        public string opt_peerTitle; /* default */

        /* secure connection */
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_secureConnection; /* default: no secure connection (DICOM AEC) */
        
        public string opt_peer;
        public int opt_port;
        /// <summary>
        /// FindSCU overwrites this with the length of the transfer syntax array before calling the
        /// native side.
        /// </summary>
        public int opt_numXferSyntaxes;
        public int opt_repeatCount;
        /// <summary>
        /// Marshalled as one byte instead of the default four-byte BOOL; the offsets of the fields
        /// after it depend on that.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_abortAssociation;
        
        public string opt_abstractSyntax; /* default */
        
        public E_TransferSyntax opt_networkTransferSyntax;
        public int opt_dimse_timeout;
        public int opt_cancelAfterNResponses;

        /* query and response */
        public IntPtr opt_find_responses;    /* type DcmDataset* */
        /// <summary>
        /// A raw pointer keeps no managed wrapper alive, so whatever owns the native dataset must
        /// stay reachable until the native call returns.
        /// </summary>
        public IntPtr opt_find_key;          /* type DcmDataset* */

        public void init()
        {
            opt_acse_timeout = 30;
            opt_maxReceivePDULength = 16384;
            opt_ourTitle = "FINDSCU";
            opt_peerTitle = "ANY-SCP";
            opt_secureConnection = false;

            opt_peer = "127.0.0.1";
            opt_port = 104;
            opt_numXferSyntaxes = 1;
            opt_repeatCount = 1;
            opt_abortAssociation = false;

            opt_abstractSyntax = "1.2.840.10008.5.1.4.31"; /* default */

            opt_networkTransferSyntax = E_TransferSyntax.EXS_LittleEndianExplicit;
            opt_dimse_timeout = 0;
            opt_cancelAfterNResponses = -1;

            /* query and response */
            opt_find_responses = IntPtr.Zero; /* type DcmDataset* */
            opt_find_key = IntPtr.Zero; /* type DcmDataset* */
        }
    };
   
}
