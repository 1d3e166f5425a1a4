/*
 * Reads an X12 file into segments, each an array of data elements, and writes them back the same
 * way. It takes the element delimiter and segment terminator from fixed positions in the file's
 * opening ISA segment. BuildTree splits the segments into interchanges at each ISA and adds a tree
 * node for each one. If the schema knows every segment ID in an interchange, its segments become
 * child nodes; otherwise they stay as raw strings on the interchange node.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calvirix.Hipaa.Data;

namespace Calvirix.Edi.Bin
{
    class CEdiFile
    {
        public char DeDelimiter;
        public char SegTerminator;
        public List<string[]> Segments;

        public CEdiFile(string sFile)
        {
            string s = File.ReadAllText(sFile);
            // ISA has fixed-width elements, so with its terminator it is 106 characters long;
            // shorter text cannot hold one.
            if (s.Length < 106 || !s.StartsWith("ISA"))
                throw new InvalidDataException(sFile + " is not an X12 file: it does not start with an ISA segment.");
            // Index 3 follows the "ISA" tag and index 105 follows the last ISA element.
            DeDelimiter = s[3];
            SegTerminator = s[105];
            // Trimming CR and LF lets a file with a line break after each terminator parse like a
            // one-line file; empty pieces, such as the one after the final terminator, are
            // dropped.
            Parse(s.Split(SegTerminator).Select(x => x.Trim('\r', '\n')).Where(x => x != "").ToList());
        }

        public void Parse(List<string> l)
        {
            Segments = l.Select(x => x.Split(DeDelimiter)).ToList();
        }

        public void Save(string sFile)
        {
            File.WriteAllLines(sFile, Segments.Select(x => string.Join(DeDelimiter.ToString(), x) + SegTerminator));
        }
    }

    class clsNodeD : TreeNode
    {
        static readonly string[] ControlIDs = { "ISA", "GS", "ST", "SE", "GE", "IEA" };

        public SDNode DNodeType;
        public string[] DataElements;
        public List<string> Segments;

        public bool IsControlSegment => DNodeType == SDNode.DSeg && ControlIDs.Contains(DataElements[0]);

        /// <summary>
        /// The label always joins elements with an asterisk, whatever delimiter the file uses,
        /// because label edits in the form split on an asterisk.
        /// </summary>
        public clsNodeD(clsNodeD ndParent, string[] saElements) : this(ndParent, SDNode.DSeg, string.Join("*", saElements))
        {
            DataElements = saElements;
        }

        public clsNodeD(clsNodeD ndParent, SDNode type, string sText) : base(sText)
        {
            DNodeType = type;
            ndParent?.Nodes.Add(this);
        }
    }

    static class clsTreeD
    {
        // A transmission with a segment that the schema does not define keeps its segments raw.
        public static clsNodeD BuildTree(CEdiFile edi, string sFile, HipaaSchema hipaa)
        {
            clsNodeD ndRoot = new clsNodeD(null, SDNode.DFile, Path.GetFileName(sFile));
            List<List<string[]>> transmissions = new List<List<string[]>>();
            foreach (string[] sa in edi.Segments)
            {
                // A new group starts at each ISA; the count check only matters for segments that
                // come before any ISA.
                if (sa[0] == "ISA" || transmissions.Count == 0)
                    transmissions.Add(new List<string[]>());
                transmissions.Last().Add(sa);
            }
            foreach (List<string[]> segments in transmissions)
            {
                clsNodeD nd = new clsNodeD(ndRoot, SDNode.DTransmission, "Transmission " + (ndRoot.Nodes.Count + 1));
                if (segments.All(sa => hipaa.SegDef(sa[0]) != null))
                    segments.ForEach(sa => new clsNodeD(nd, sa));
                else
                {
                    nd.Segments = segments.Select(sa => string.Join(edi.DeDelimiter.ToString(), sa)).ToList();
                    nd.Text += " (not HIPAA, not parsed)";
                }
            }
            return ndRoot;
        }

        public static bool UnParsedTransmission(clsNodeD nd) => nd.DNodeType == SDNode.DTransmission && nd.Segments != null;
    }
}
