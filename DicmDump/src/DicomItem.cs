/*
 * Wraps either one DICOM data element or one sequence item as a row of display strings: group,
 * element, tag name, VR, VM, length, value and a UID comment. Each constructor sets only one of
 * the two wrapped objects, and every property checks the element first, then the item. An item row
 * therefore shows only group, element and description, and leaves VR, VM, length, value and
 * comment empty. The level indents the description with dashes. Person names are decoded through
 * the specific character set passed in, and Comment reuses Value to look up UID names.
 */
using libdcmd;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;

namespace DicmDump
{
    public class DicomItem
    {
        private DcmElement m_dcmElement;
        private DcmItem m_dcmItem;
        /// <summary>
        /// Specific character set values passed with an element; stays null for rows built from a
        /// sequence item.
        /// </summary>
        private string[] m_charSet;
        /// <summary>
        /// Nesting depth, used only to prefix the description with that many dashes.
        /// </summary>
        private int m_level;
        /// <summary>
        /// Formats the tag group as four uppercase hex digits, so 0x0010 becomes "0010"; empty when
        /// neither object is set.
        /// </summary>
        public string Group
        {
            get
            {
                string group = "";
                if (m_dcmElement != null)
                {
                    group = m_dcmElement.getGTag().ToString("X4");
                }
                else if (m_dcmItem != null)
                {
                    group = m_dcmItem.getGTag().ToString("X4");
                }
                return group;
            }
        }
        public string Element
        {
            get
            {
                string element = "";
                if (m_dcmElement != null)
                {
                    element = m_dcmElement.getETag().ToString("X4");
                }
                else if (m_dcmItem != null)
                {
                    element = m_dcmItem.getETag().ToString("X4");
                }
                return element;
            }
        }
        public string Description
        {
            get
            {
                string description = "";
                if (m_dcmElement != null)
                {
                    description = m_dcmElement.getTag().getTagName();
                }
                else if (m_dcmItem != null)
                {
                    description = m_dcmItem.getTag().getTagName();
                }
                // An empty tag name gets no prefix, so unknown tags do not show a bare run of
                // dashes. At level 2, "PatientName" becomes "--PatientName".
                if (m_level > 0 && !string.IsNullOrEmpty(description))
                {
                    description = new string('-', m_level) + description;
                }
                return description;
            }
        }
        public string VR
        {
            get
            {
                string vr = "";
                if (m_dcmElement != null)
                {
                    vr = new DcmVR(m_dcmElement.getVR()).getVRName();
                }
                return vr;
            }
        }
        public string VM
        {
            get
            {
                string vm = "";
                if (m_dcmElement != null)
                {
                    vm = m_dcmElement.getVM().ToString();
                }
                return vm;
            }
        }
        /// <summary>
        /// Items return an empty string rather than "0", so their length column stays blank.
        /// </summary>
        public string Length
        {
            get
            {
                uint length = 0U;
                if (m_dcmElement != null)
                {
                    length = m_dcmElement.getLengthField();
                    // A length field of 0xFFFFFFFF is the DICOM marker for undefined length, so it
                    // is shown as a hex flag instead of the number 4294967295.
                    if (length == uint.MaxValue)
                    {
                        return "$FFFFFFFF";
                    }
                    else
                    {
                        return length.ToString();
                    }
                }
                return "";
            }
        }
        public string Value
        {
            get
            {
                string value = "";
                if (m_dcmElement != null)
                {
                    DcmEVR evr = m_dcmElement.getVR();
                    // String VRs are read whole over the declared length. Trailing NUL padding is
                    // trimmed, but trailing spaces are kept.
                    if ((DcmEVR.EVR_AE == evr) || (DcmEVR.EVR_CS == evr) || (DcmEVR.EVR_LO == evr)
                        || (DcmEVR.EVR_LT == evr) || (DcmEVR.EVR_SH == evr) || (DcmEVR.EVR_ST == evr) || (DcmEVR.EVR_UT == evr)
                        || (DcmEVR.EVR_IS == evr) || (DcmEVR.EVR_UI == evr) || (DcmEVR.EVR_AS == evr) || (DcmEVR.EVR_DA == evr)
                        || (DcmEVR.EVR_DS == evr) || (DcmEVR.EVR_TM == evr))
                    {
                        uint length = m_dcmElement.getLengthField();
                        if (length > 0)
                        {
                            value = m_dcmElement.getString(length).TrimEnd('\0');
                        }
                    }
                    else if (DcmEVR.EVR_PN == evr)
                    {
                        value = DecodeName();
                    }
                    else if ((DcmEVR.EVR_SS == evr) || (DcmEVR.EVR_SL == evr) || (DcmEVR.EVR_US == evr)
                        || (DcmEVR.EVR_UL == evr) || (DcmEVR.EVR_FL == evr) || (DcmEVR.EVR_FD == evr))
                    {
                        // A zero length skips the loop, so an empty numeric element shows "" even
                        // if its VM were nonzero.
                        uint length = m_dcmElement.getLengthField();
                        if (length > 0)
                        {
                            int vm = (int)m_dcmElement.getVM();
                            // Values are joined with a backslash, the DICOM multi-value separator.
                            // For example, US with VM 2 holding 512 and 512 gives "512\512".
                            for (int i = 0; i < vm; ++i)
                            {
                                if (i > 0)
                                {
                                    value += "\\";
                                }
                                if (DcmEVR.EVR_SS == evr)
                                {
                                    value += m_dcmElement.getSint16((uint)i).ToString();
                                }
                                if (DcmEVR.EVR_SL == evr)
                                {
                                    value += m_dcmElement.getSint32((uint)i).ToString();
                                }
                                if (DcmEVR.EVR_US == evr)
                                {
                                    value += m_dcmElement.getUint16((uint)i).ToString();
                                }
                                if (DcmEVR.EVR_UL == evr)
                                {
                                    value += m_dcmElement.getUint32((uint)i).ToString();
                                }
                                if (DcmEVR.EVR_FL == evr)
                                {
                                    value += m_dcmElement.getFloat32((uint)i).ToString();
                                }
                                if (DcmEVR.EVR_FD == evr)
                                {
                                    value += m_dcmElement.getFloat64((uint)i).ToString();
                                }
                            }
                        }
                    }
                    else if (DcmEVR.EVR_AT == evr)
                    {
                        DcmTagKey tag = m_dcmElement.getTagVal(0);
                        value = string.Format("({0:X4},{1:X4})", tag.getGroup(), tag.getElement());
                    }
                }
                return value;
            }
        }
        public string Comment
        {
            get
            {
                string comment = "";
                if (m_dcmElement != null)
                {
                    DcmTagKey tag = m_dcmElement.getTag().getXTag();
                    // Only these three UID tags get a comment. The UID text comes from Value, and
                    // "" is the result when no name is known for it.
                    if ((DcmTagKey.DCM_MediaStorageSOPClassUID == tag)
                        || (DcmTagKey.DCM_TransferSyntaxUID == tag) || (DcmTagKey.DCM_SOPClassUID == tag))
                    {
                        comment = Dicom.dcmFindNameOfUID(this.Value, "");
                    }
                }
                return comment;
            }
        }
        static DicomItem()
        {
            // ISO-8859-x, ISO 2022 and GB18030 for DecodeName
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
        public DicomItem(DcmElement elem, string[] charSet, int level)
        {
            m_dcmElement = elem;
            m_charSet = charSet;
            m_level = level;
        }
        /// <summary>
        /// Item rows get no character set, so DecodeName and Value are never reached for them
        /// because m_dcmElement stays null.
        /// </summary>
        public DicomItem(DcmItem item, int level)
        {
            m_dcmItem = item;
            m_level = level;
        }
        ~DicomItem()
        {

        }
        /// <summary>
        /// Returns null for rows built from a sequence item.
        /// </summary>
        public DcmElement GetElement()
        {
            return m_dcmElement;
        }
        /// <summary>
        /// Copies the raw value bytes and picks a .NET encoding from the first non-empty character
        /// set entry. For example, ["", "ISO 2022 IR 149"] selects "ISO 2022 IR 149" and then
        /// iso-2022-kr. If the read fails or the length is zero, the result is "".
        /// </summary>
        private string DecodeName()
        {
            string value = "";
            uint length = m_dcmElement.getLengthField();
            if (length > 0)
            {
                byte[] buffer = new byte[length];
                if (m_dcmElement.getPartialValue(buffer, 0, (uint)buffer.Length, E_ByteOrder.EBO_LittleEndian))
                {
                    // Fallback when no character set is given or no known term matches.
                    Encoding encoding = Encoding.Default;
                    if (m_charSet != null)
                    {
                        string charSet = "";
                        foreach (string item in m_charSet)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                charSet = item;
                                break;
                            }
                        }
                        // The checks are independent ifs, so when several terms occur in the
                        // string, the last matching one wins.
                        if (charSet.ToUpper().Contains("ISO_IR 127"))
                        {
                            encoding = Encoding.GetEncoding("ISO-8859-6");
                        }
                        if (charSet.ToUpper().Contains("ISO_IR 100"))
                        {
                            encoding = Encoding.GetEncoding("ISO-8859-1");
                        }
                        if (charSet.ToUpper().Contains("ISO_IR 126"))
                        {
                            encoding = Encoding.GetEncoding("ISO-8859-7");
                        }
                        // Matching "IR 138" alone covers both "ISO_IR 138" and "ISO 2022 IR 138"
                        // for Hebrew.
                        if (charSet.ToUpper().Contains("IR 138"))
                        {
                            encoding = Encoding.GetEncoding("ISO-8859-8");
                        }
                        // An exact match is required for IR 13, because Contains("ISO 2022 IR 13")
                        // would also match "ISO 2022 IR 138" and turn Hebrew names into Japanese
                        // decoding.
                        if (charSet.ToUpper().Trim() == "ISO 2022 IR 13" || charSet.ToUpper().Contains("ISO 2022 IR 87"))
                        {
                            encoding = Encoding.GetEncoding("iso-2022-jp");
                        }
                        if (charSet.ToUpper().Contains("ISO 2022 IR 149"))
                        {
                            encoding = Encoding.GetEncoding("iso-2022-kr");
                        }
                        if (charSet.ToUpper().Contains("ISO_IR 144"))
                        {
                            encoding = Encoding.GetEncoding("ISO-8859-5");
                        }
                        if (charSet.ToUpper().Contains("ISO_IR 192"))
                        {
                            encoding = Encoding.GetEncoding("UTF-8");
                        }
                        if (charSet.ToUpper().Contains("GB18030"))
                        {
                            encoding = Encoding.GetEncoding("GB18030");
                        }
                    }
                    // The whole buffer is decoded with one encoding, and trailing NUL padding is
                    // removed.
                    value = encoding.GetString(buffer).TrimEnd('\0');
                }
            }
            return value;
        }
    }
}
