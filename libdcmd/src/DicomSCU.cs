using System.Runtime.InteropServices;

namespace libdcmd
{
    /// <summary>
    /// Static wrappers over the native SCU calls. Parameters go by ref, so fields the native side
    /// writes back are visible to the caller.
    /// </summary>
    public class DicomSCU
    {
        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmCEchoSCU(ref dcmCEchoParam param, string[] xferSyntaxes);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmCFindSCU(ref dcmCFindParam param, string[] xferSyntaxes);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmCMoveSCU(ref dcmCMoveParam param);

        [DllImport("libdcmda.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool dcmCStoreSCU(ref dcmCStoreParam param, string[] storeFiles);

        /// <summary>
        ///  Initiate a C-ECHO-RQ to another DICOM application (device)
        /// </summary>
        /// <param name="p">Contains all relevant information for the association we want to setup</param>
        /// <param name="xferSyntaxes">TransferSyntaxes tp use for C-ECHO-RQ</param>
        /// <returns>if C-ECHO-RQ successful TRUE, else FALSE</returns>
        public static bool EchoSCU(ref dcmCEchoParam p, string[] xferSyntaxes)
        {
            // The marshaled string array carries no length, so the count travels in the struct. A
            // null array throws here before the native call.
            p.opt_numXferSyntaxes = xferSyntaxes.Length;
            return dcmCEchoSCU(ref p, xferSyntaxes);
        }

        /// <summary>
        ///  Initiate a C-FIND-RQ to another DICOM application (device)
        /// </summary>
        /// <param name="p">Contains all relevant information for the association we want to setup</param>
        /// <param name="xferSyntaxes">TransferSyntaxes tp use for C-FIND-RQ</param>
        /// <returns>if C-FIND-RQ and receive responces successful TRUE, else FALSE</returns>
        public static bool FindSCU(ref dcmCFindParam p, string[] xferSyntaxes)
        {
            // Same rule as for C-ECHO: the count must equal the array length, and a null array
            // throws before the native call.
            p.opt_numXferSyntaxes = xferSyntaxes.Length;
            return dcmCFindSCU(ref p, xferSyntaxes);
        }

        /// <summary>
        ///  Initiate a C-MOVE-RQ to another DICOM application (device)
        /// </summary>
        /// <param name="p">Contains all relevant information for the association we want to setup</param>
        /// <returns>if C-MOVE-RQ successful TRUE, else FALSE</returns>
        public static bool MoveSCU(ref dcmCMoveParam p)
        {
            return dcmCMoveSCU(ref p);
        }

        /// <summary>
        ///  Initiate a C-Store-RQ to another DICOM application (device)
        /// </summary>
        /// <param name="p">Contains all relevant information for the association we want to setup</param>
        /// <param name="storeFiles">Files to store</param>
        /// <returns>if C-Store-RQ successful TRUE, else FALSE</returns>
        public static bool StoreSCU(ref dcmCStoreParam p, string[] storeFiles)
        {
            // With a null or empty list the count is left as it was (0 after init) and the list
            // goes through unchanged.
            if ((null != storeFiles) && storeFiles.Length > 0)
            {
                p.opt_inputfile_num = storeFiles.Length;
            }
            return dcmCStoreSCU(ref p, storeFiles);
        }
    }
}
