/*
 * Edits a tree of EDI data nodes and picks the input file. It can insert a blank segment next to
 * an anchor segment, remove a segment, and flatten the tree back into segment strings that the
 * file object re-parses. Most bad selections show a message box and return null or false instead
 * of throwing. The open-file dialog remembers the last folder used, saved in the application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using Calvirix.Hipaa.Data;
using Calvirix.Edi.Bin;
using Calvirix.Hipaa.Editor.Properties;

namespace Calvirix.Hipaa.Editor
{
    static class MainEdit
    {
        /// <summary>
        /// Returns the new node, or null when an anchor check fails, so callers must handle null.
        /// The checks run in order: no selection, a node that is not a data segment, a control
        /// segment, then the root.
        /// </summary>
        public static clsNodeD AddSegment(clsNodeD ndAnchor,bool bBefore, string sSegmentID, HipaaSchema hipaa)
        {
            clsNodeD nd = null;

            if (ndAnchor == null)
            {
                MessageBox.Show("Please select a data segment as the anchor node.");
            }
            else if (ndAnchor.DNodeType != SDNode.DSeg)
            {
                MessageBox.Show("Please select a DATA Segment as the anchor node for inserting new data segment.");
            }
            else if (ndAnchor.IsControlSegment)
            {
                MessageBox.Show("Please select a data segment inside the transaction as anchor; between ST and SE segment.");
            }
            else if (ndAnchor.Parent == null)
            {
                MessageBox.Show("You can not use root node as the anchor.");
            }
            else
            {
                SegmentDef segmentDef = hipaa.SegDef(sSegmentID);
                // The blank segment gets one slot for the ID plus one per element in the segment
                // definition.
                string[] saEmptySegment = emptySegment(segmentDef,sSegmentID);
                nd = new clsNodeD(null, saEmptySegment);
                nd.ImageKey = "new";
                nd.SelectedImageKey = "new";

                // Insert at the anchor's index puts the new node before the anchor and pushes the
                // anchor down. Inserting at index + 1 puts it after: an anchor at index 3 gives 3
                // or 4.
                if (bBefore )
                    ndAnchor.Parent.Nodes.Insert(ndAnchor.Index, nd);
                else
                    ndAnchor.Parent.Nodes.Insert(ndAnchor.Index + 1, nd);
            }

            return nd;
        }

        static private string[] emptySegment(SegmentDef segmentDef,string sSegmentID)
        {
            // A definition with 5 elements gives 6 strings: the ID, then five empty values.
            string[] sa = new string[segmentDef.DEs.Count + 1];
            for (int i = 0; i < sa.Length; i++) sa[i] = "";
            sa[0] = sSegmentID;
            return sa;
        }

        /// <summary>
        /// Returns true only when a data segment was actually removed from its parent.
        /// </summary>
        public static bool DeleteSegment(TreeNode nd)
        {
            bool bDeleted = false;

            if (nd == null)
            {
                MessageBox.Show("You must select a segment to delete.");
            }
            else if (nd.Parent == null)
            {
                MessageBox.Show("You can not delete the root node.");
            }
            else
            {
                clsNodeD nodeD = nd as clsNodeD;
                if (nodeD == null)
                {
                    // Unlike the other checks, a node that is not a data node throws instead of
                    // showing a message.
                    throw new Exception("Node in tvD is not a data node.");
                }
                if (nodeD.DNodeType != SDNode.DSeg)
                {
                    MessageBox.Show("You can delete only data segment.");
                }
                else
                {
                    nd.Parent.Nodes.Remove(nd);
                    bDeleted = true;
                }
            }

            return bDeleted;
        }

        /// <summary>
        /// Edits made in the tree only reach the file object through this rebuild. Its segment
        /// lines are collected in tree order and handed to Parse.
        /// </summary>
        public static void ReParseEdiSegments(clsNodeD ndRoot,CEdiFile _edi)
        {
            List<string> l = new List<string>();
            l = treeList(ndRoot, l, _edi.DeDelimiter.ToString());
            _edi.Parse(l);
        }

        /// <summary>
        /// Appends to the given list and returns that same list. Segment nodes add one joined line,
        /// unparsed transmissions add their raw segments, and any other node recurses into its
        /// children in order.
        /// </summary>
        static private List<string> treeList(clsNodeD ndRoot,List<string>l,string sDE)
        {
            if (ndRoot.DNodeType == SDNode.DSeg)
            {
                // Elements {"NM1","IL","1"} with delimiter '*' become "NM1*IL*1".
                l.Add(string.Join(sDE, ndRoot.DataElements));
            }
            else if (clsTreeD.UnParsedTransmission(ndRoot))
            {
                l.AddRange(ndRoot.Segments);
            }
            else
            {
                foreach (clsNodeD nd in ndRoot.Nodes)
                    treeList(nd, l, sDE);
            }

            return l;
        }


        /// <summary>
        /// Returns an empty string when the dialog is cancelled.
        /// </summary>
        public static string GetInputFile()
        {
            string sFile = "";
            OpenFileDialog dlgOpenFile = new OpenFileDialog();

            dlgOpenFile.InitialDirectory = getInputFolder();
            dlgOpenFile.RestoreDirectory = true;
            dlgOpenFile.Filter = FileFilter();

            if (dlgOpenFile.ShowDialog() == DialogResult.OK)
            {
                sFile = dlgOpenFile.FileName;
                // The folder is remembered only after the user confirms a file.
                saveInputFolder(sFile);
            }
            dlgOpenFile.Dispose();
            return sFile;
        }

        static private string getInputFolder()
        {
            string s = Settings.Default.InputFolder;
            // Falls back to the user's personal documents folder when the setting is empty or the
            // folder no longer exists.
            if (string.IsNullOrEmpty(s) || !Directory.Exists(s))
                s = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return s;
        }

        static private void saveInputFolder(string sFile)
        {
            string s = Path.GetDirectoryName(sFile);
            if (Directory.Exists(s))
            {
                Settings.Default.InputFolder = s;
                Settings.Default.Save();
            }            
        }

        public static string FileFilter()
        {
            string s = "All Files (*.*)|*.*";
            string sext = Settings.Default.FileExtension.Trim();
            if (!string.IsNullOrEmpty(sext))
                s = "HIPAA Files (*." + sext + ")|*." + sext + "|" + s;
            return s;
        }


    }
}
