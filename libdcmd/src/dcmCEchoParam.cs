/*
 * Holds the settings passed by reference to the native C-ECHO call; init fills in the defaults,
 * because a struct created without it has null strings and zero numbers.
 */
namespace libdcmd
{
    public struct dcmCEchoParam
    {
        public int opt_acse_timeout;
        public int opt_maxReceivePDULength;

        public string opt_ourTitle; /* default */
        public string opt_peerTitle; /* default */

        /* secure connection */
        public bool opt_secureConnection; /* default: no secure connection (DICOM AEC) */
        
        public string opt_peer;
        public int opt_port;
        /// <summary>
        /// EchoSCU overwrites this with the length of the transfer syntax array before the native
        /// call.
        /// </summary>
        public int opt_numXferSyntaxes;
        public int opt_repeatCount;
        public bool opt_abortAssociation;

        public void init()
        {
            opt_acse_timeout = 30;
            opt_maxReceivePDULength = 16384;
            opt_ourTitle = "ECHOSCU";
            opt_peerTitle = "ANY-SCP";
            opt_secureConnection = false;

            opt_peer = "";
            opt_port = 104;
            opt_numXferSyntaxes = 1;
            opt_repeatCount = 1;
            opt_abortAssociation = false;

        }
    };
   
}
