/*
 * Opening a file parses it into a CEdiFile and shows the tree that BuildTree makes from it. Menu
 * commands insert or delete segment nodes, and label edits replace a segment's elements. Save
 * folds the tree back into the same CEdiFile and writes it over the opened file. Saving is enabled
 * only when Program.Licensed holds.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Calvirix.Edi.Bin;
using Calvirix.Hipaa.Data;

namespace Calvirix.Hipaa.Editor
{
    class Main : Form
    {
        readonly TreeView tvD = new TreeView { Dock = DockStyle.Fill, HideSelection = false, LabelEdit = true };
        readonly ToolStripComboBox cbSegmentID = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Sorted = true };
        readonly ToolStripMenuItem miSave;
        readonly HipaaSchema hipaa = new HipaaSchema();
        CEdiFile edi;
        string sFile;

        public Main()
        {
            Text = Program.Licensed ? Program.Product + " - " + Program.Buyer : Program.Product;
            Width = 800;
            Height = 600;
            miSave = new ToolStripMenuItem("&Save", null, (s, e) => save()) { Enabled = false };
            cbSegmentID.Items.AddRange(hipaa.SegmentIDs.ToArray());
            // Selecting index 0 needs at least one schema segment ID; with an empty Hipaa.txt this
            // assignment throws.
            cbSegmentID.SelectedIndex = 0;
            MenuStrip ms = new MenuStrip();
            ms.Items.Add(new ToolStripMenuItem("&File", null, new ToolStripMenuItem("&Open...", null, (s, e) => open()), miSave));
            ms.Items.Add(new ToolStripMenuItem("&Edit", null,
                new ToolStripMenuItem("Insert &Before", null, (s, e) => insert(true)),
                new ToolStripMenuItem("Insert &After", null, (s, e) => insert(false)),
                new ToolStripMenuItem("&Delete", null, (s, e) => MainEdit.DeleteSegment(tvD.SelectedNode))));
            ms.Items.Add(cbSegmentID);
            // Only segment nodes can be renamed; the file and interchange nodes keep their labels.
            tvD.BeforeLabelEdit += (s, e) => e.CancelEdit = ((clsNodeD)e.Node).DNodeType != SDNode.DSeg;
            tvD.AfterLabelEdit += (s, e) =>
            {
                // Label is null when the edit is cancelled or leaves the text unchanged, so the
                // elements are replaced only after a real edit.
                if (e.Label != null)
                    ((clsNodeD)e.Node).DataElements = e.Label.Split('*');
            };
            Controls.Add(tvD);
            Controls.Add(ms);
            MainMenuStrip = ms;
            if (!Program.Licensed)
                Shown += (s, e) => MessageBox.Show("The trial has ended or the license file is not valid: saving is off.");
        }

        void open()
        {
            string s = MainEdit.GetInputFile();
            // An empty path means no file was chosen.
            if (s == "")
                return;
            try
            {
                edi = new CEdiFile(s);
            }
            catch (InvalidDataException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // The path and the tree change only after a successful parse, so a refused file leaves
            // the previous document open; errors other than InvalidDataException are not caught
            // here.
            sFile = s;
            tvD.Nodes.Clear();
            tvD.Nodes.Add(clsTreeD.BuildTree(edi, sFile, hipaa));
            tvD.ExpandAll();
            miSave.Enabled = Program.Licensed;
        }

        void insert(bool bBefore)
        {
            clsNodeD nd = MainEdit.AddSegment(tvD.SelectedNode as clsNodeD, bBefore, cbSegmentID.Text, hipaa);
            if (nd != null)
            {
                tvD.SelectedNode = nd;
                // Starting a label edit lets the user type the new segment's elements straight
                // away.
                nd.BeginEdit();
            }
        }

        void save()
        {
            // The tree is folded back first so that edi.Segments reflects inserts, deletes and
            // label edits before anything is written.
            MainEdit.ReParseEdiSegments((clsNodeD)tvD.Nodes[0], edi);
            edi.Save(sFile);
        }
    }
}
