/*
 * Holds the settings passed by reference to the native C-STORE call, together with the file name
 * array that StoreSCU supplies. init sets the defaults. StoreSCU then overwrites opt_inputfile_num
 * with the array length, but only for a non-empty array; otherwise the value set here is passed
 * on. Field order and the one-byte bool attributes fix the layout the native side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public struct dcmCStoreParam
    {
        public int opt_acse_timeout;
        public int opt_maxReceivePDULength;
        
        public string opt_peerTitle;
        public string opt_ourTitle;

        public string opt_peer;
        public int opt_port;

        [MarshalAs(UnmanagedType.I1)]
        public bool opt_secureConnection;
        
        /// <summary>
        /// init leaves this null, which is marshalled as a null pointer, not an empty string.
        /// </summary>
        public string opt_profileName;
        
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_showPresentationContexts;
        
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_abortAssociation;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_haltOnUnsuccessfulStore;

        public E_TransferSyntax opt_networkTransferSyntax;

        [MarshalAs(UnmanagedType.I1)]
        public bool opt_proposeOnlyRequiredPresentationContexts;
        
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_combineProposedTransferSyntaxes;
        public int opt_inventSeriesCount;
        public int opt_inventStudyCount;
        public int opt_inventPatientCount;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_inventSOPInstanceInformation;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_correctUIDPadding;
        public E_FileReadMode opt_readMode;
        public T_DIMSE_BlockingMode opt_blockMode;
        public int opt_dimse_timeout;
        public int opt_repeatCount;

        /* User Identity Negotiation */
        public T_ASC_UserIdentityNegotiationMode opt_identMode;
        /// <summary>
        /// The user name and password are marshalled as ANSI string copies; init sets both to empty
        /// strings rather than null.
        /// </summary>
        public string opt_user;
        public string opt_password;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_identResponse;
        public string opt_identFile;

        /// <summary>
        /// Stays 0 from init when StoreSCU receives a null or empty file array.
        /// </summary>
        public int opt_inputfile_num;
        
        /// <summary>
        /// Raw native pointer, zero after init; it keeps no managed wrapper alive, so the owner of
        /// the dataset must stay reachable while the call runs.
        /// </summary>
        public IntPtr opt_dataset; /* type DcmDataset* */

        public void init()
        {
            opt_acse_timeout = 30;
            opt_maxReceivePDULength = 16384;
            opt_peerTitle = "ANY-SCP";
            opt_ourTitle = "STORESCU";
            opt_peer = "127.0.0.1";
            opt_port = 104;
            opt_secureConnection = false;
            opt_profileName = null;
            opt_showPresentationContexts = false;
            opt_abortAssociation = false;
            opt_haltOnUnsuccessfulStore = true;
            opt_networkTransferSyntax = E_TransferSyntax.EXS_Unknown;
            opt_proposeOnlyRequiredPresentationContexts = false;
            opt_combineProposedTransferSyntaxes = false;
            opt_inventSeriesCount = 100;
            opt_inventStudyCount = 50;
            opt_inventPatientCount = 25;
            opt_inventSOPInstanceInformation = false;
            opt_correctUIDPadding = false;
            opt_readMode = E_FileReadMode.ERM_autoDetect;
            opt_blockMode = T_DIMSE_BlockingMode.DIMSE_BLOCKING;
            opt_dimse_timeout = 0;
            opt_repeatCount = 1;
            opt_identMode = T_ASC_UserIdentityNegotiationMode.ASC_USER_IDENTITY_NONE;
            opt_user = "";
            opt_password = "";
            opt_identResponse = false;
            opt_identFile = "";
            opt_inputfile_num = 0;
            opt_dataset = IntPtr.Zero;
        }
    };
   
}
