/*
 * Holds the settings passed by reference to the native C-MOVE call. The fields are marshalled in
 * declaration order, so reordering them or changing a MarshalAs attribute shifts the offsets the
 * native side reads. init gives every field a value. MoveSCU passes no transfer syntax array, so
 * unlike the find and echo structs there is no count field for the caller to fill.
 */
using System;
using System.Runtime.InteropServices;

namespace libdcmd
{
    public struct dcmCMoveParam
    {
        public string opt_ourTitle; /* default */
        public string opt_peerTitle; /* default */
        
        /// <summary>
        /// Like the other string fields, this is marshalled as a pointer to an ANSI copy of the
        /// string.
        /// </summary>
        public string opt_peer;
        public int opt_port;
        public int opt_sleepAfter; /* seconds */
        public int opt_sleepDuring; /* seconds */
        public int opt_maxPDU;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_useMetaheader;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_acceptAllXfers;
        public E_TransferSyntax opt_networkTransferSyntax;
        public E_TransferSyntax opt_writeTransferSyntax;
        public E_GrpLenEncoding opt_groupLength;
        public E_EncodingType opt_sequenceType;
        public E_PaddingEncoding opt_paddingType;
        public int opt_filepad;
        public int opt_itempad;
        public int opt_compressionLevel;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_bitPreserving;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_ignore;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_abortDuringStore;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_abortAfterStore;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_correctUIDPadding;
        public int opt_repeatCount;
        public int opt_retrievePort;
        public E_TransferSyntax opt_in_networkTransferSyntax;
        public E_TransferSyntax opt_out_networkTransferSyntax;
        [MarshalAs(UnmanagedType.I1)]
        public bool opt_abortAssociation;

        public string opt_moveDestination;    /* default */
        public int opt_cancelAfterNResponses;

        /* FIND/MOVE parameters */
        public QueryModel opt_queryModel;  /* default PatientRoot */
        public T_DIMSE_BlockingMode opt_blockMode; /* default DIMSE_BLOCKING */
        public int opt_dimse_timeout; /* default */
        public int opt_acse_timeout; /* default */

        [MarshalAs(UnmanagedType.I1)]
        public bool opt_ignorePendingDatasets;

        public string opt_outputDirectory; /* default */

        /* arguments */
        public IntPtr opt_query_key; /* type DcmDataset*, default */
        /// <summary>
        /// Like opt_query_key, this is a raw pointer that keeps no managed wrapper alive; once a
        /// DcmFileFormat has been finalized, the native object it created is already freed.
        /// </summary>
        public IntPtr opt_fileformat; /* type DcmFileFormat */

         /// <summary>
         /// Must be called after the struct is created: without it, strings are null and numbers
         /// and enums are zero, so no port, titles or output directory are set.
         /// </summary>
         public void init()
            {
                opt_ourTitle = "MOVESCU";
                opt_peerTitle = "ANY-SCP";
                opt_peer = "127.0.0.1";
                opt_port = 104;
                opt_sleepAfter = 0;
                opt_sleepDuring = 0;
                opt_maxPDU = 16384;
                opt_useMetaheader = true;
                opt_acceptAllXfers = false;
                opt_networkTransferSyntax = E_TransferSyntax.EXS_Unknown;
                opt_writeTransferSyntax = E_TransferSyntax.EXS_Unknown;
                opt_groupLength = E_GrpLenEncoding.EGL_recalcGL;
                opt_sequenceType = E_EncodingType.EET_ExplicitLength;
                opt_paddingType = E_PaddingEncoding.EPD_withoutPadding;
                opt_filepad = 0;
                opt_itempad = 0;
                opt_compressionLevel = 0;
                opt_bitPreserving = false;
                opt_ignore = false;
                opt_abortDuringStore = false;
                opt_abortAfterStore = false;
                opt_correctUIDPadding = false;
                opt_repeatCount = 1;
                opt_retrievePort = 0;

                opt_in_networkTransferSyntax = E_TransferSyntax.EXS_Unknown;
                opt_out_networkTransferSyntax = E_TransferSyntax.EXS_Unknown;

                opt_abortAssociation = false;

                // A null string is marshalled as a null pointer, not as an empty string.
                opt_moveDestination = null;  // default
                opt_cancelAfterNResponses = -1;

                /* FIND/MOVE parameters */
                opt_queryModel = QueryModel.QMPatientRoot;      // default
                opt_blockMode = T_DIMSE_BlockingMode.DIMSE_BLOCKING;
                opt_dimse_timeout = 0;
                opt_acse_timeout = 30;


                opt_ignorePendingDatasets = true;

                // "." is a path relative to the process's current directory.
                opt_outputDirectory = ".";

                /* arguments */
                opt_query_key = IntPtr.Zero;      // type DcmDataset*, default
                opt_fileformat = IntPtr.Zero;     // type DcmFileFormat
            }
        };
   
}
