/*
 * Main loads the file named by its first argument and passes the meta header, then the dataset, to
 * the recursive Print, which writes one indented line per element and, for each sequence, an "Item
 * n" line per item before recursing.
 */
using System;
using libdcmd;

// Prints every element of a DICOM file: tag, name, VR, VM, length and value, walking into sequences.
class Program
{
    static void Print(DcmItem item, int level)
    {
        for (uint i = 0; i < item.card(); i++)
        {
            DcmElement e = item.getElement(i);
            string value = "";
            if (e.getVR() == DcmEVR.EVR_SQ)
            {
                value = "(sequence)";
            }
            else if (e.isLeaf() && e.getLengthField() > 0 && e.getLengthField() < 256)
            {
                // Values are read only for leaf elements with length 1 to 255; a failed read is
                // ignored, leaving the brackets empty.
                try { value = e.getOFStringArray(1024); } catch (ApplicationException) { }
            }
            Console.WriteLine("{0}({1:X4},{2:X4}) {3} {4} VM={5} Len={6} [{7}]", new string(' ', level * 2),
                e.getGTag(), e.getETag(), e.getTag().getTagName(), new DcmVR(e.getVR()).getVRName(),
                e.getVM(), e.getLengthField(), value);
            if (e.getVR() == DcmEVR.EVR_SQ)
            {
                DcmSeqenceOfItem sq = new DcmSeqenceOfItem(e);
                for (uint j = 0; j < sq.card(); j++)
                {
                    Console.WriteLine("{0}  Item {1}", new string(' ', level * 2), j + 1);
                    // Nesting adds two levels, so a top-level sequence's items list their elements
                    // four spaces in.
                    Print(sq.getItem(j), level + 2);
                }
            }
        }
    }

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: PrintElements <file.dcm>");
            // Exit code 2 marks a missing argument, 1 a failed load.
            return 2;
        }
        DcmFileFormat file = new DcmFileFormat();
        if (!file.loadFile(args[0]))
        {
            Console.Error.WriteLine("cannot read {0}: {1}", args[0], Dicom.GetStatusText());
            return 1;
        }
        Print(file.getMetaInfo(), 0);
        Print(file.getDataset(), 0);
        return 0;
    }
}
