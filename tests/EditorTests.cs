/*
 * Tests the trial counter, the license check, file parsing, tree building, segment editing and
 * saving. They use a sample with two interchanges: an 837 that the tree parses and an 850 that it
 * keeps raw. Each test writes its input to a fresh temp file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Calvirix.Edi.Bin;
using Calvirix.Hipaa.Data;
using Calvirix.Hipaa.Editor;
using Calvirix.Hipaa.Util;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// The ISA is fixed width, so n must have nine characters for the "~" terminator to sit at
    /// index 105.
    /// </summary>
    static string Isa(string n) => "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *260101*1200*^*00501*" + n + "*0*P*:~\n";

    /// <summary>
    /// The first interchange has 9 segments and the second has 7, 16 in all.
    /// </summary>
    static readonly string Sample = Isa("000000001") + "GS*HC*S*R*20260101*1200*1*X*005010X222A1~\nST*837*0001*005010X222A1~\n"
        + "NM1*85*2*BILLING*****XX*1234567893~\nN3*1 MAIN ST~\nCLM*A1*100***11:B:1*Y*A*Y*Y~\nSE*5*0001~\nGE*1*1~\nIEA*1*000000001~\n"
        + Isa("000000002") + "GS*PO*S*R*20260101*1200*2*X*005010~\nST*850*0001~\nBEG*00*SA*PO1**20260101~\nSE*3*0001~\nGE*1*2~\nIEA*1*000000002~\n";

    static string Write(string text)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, text);
        return file;
    }

    static clsNodeD Tree() => clsTreeD.BuildTree(new CEdiFile(Write(Sample)), "a.x12", new HipaaSchema());

    static clsNodeD Transmission837() => (clsNodeD)Tree().Nodes[0];

    [Fact]
    public void TrialHas30DaysFirstAndNoneAfter31()
    {
        // A GUID in the product name gives each run its own registry key, which the finally block
        // removes.
        string product = "HipaaEditor.Tests " + Guid.NewGuid(), sKey = @"Software\Calvirix\" + product;
        try
        {
            Assert.Equal(30, CTrial.Left(product));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(sKey))
                key.SetValue("Start", DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd"));
            Assert.Equal(0, CTrial.Left(product));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(sKey);
        }
    }

    [Theory]
    [InlineData("Other Product\nBuyer\nAAAA")]
    [InlineData("Test Product\nBuyer")]
    [InlineData("Test Product\nBuyer\nAAAA")]
    [InlineData("Test Product\nBuyer\nnot base64!")]
    public void LicenseFileIsRefused(string text)
    {
        Assert.False(CLicense2.ValidLicenseFile(Write(text), "Test Product", out string buyer));
        Assert.Null(buyer);
    }

    [Fact]
    public void FileFilterPutsTheHipaaExtensionFirst()
    {
        Assert.StartsWith("HIPAA Files (*.x12)|*.x12|All Files", MainEdit.FileFilter());
    }

    [Fact]
    public void ReadsSegmentsWithTheFilesOwnDelimiters()
    {
        // Swapping the delimiters checks that they are read from the ISA and not fixed in the
        // code.
        CEdiFile edi = new CEdiFile(Write(Sample.Replace('*', '|').Replace('~', '!')));
        Assert.Equal(16, edi.Segments.Count);
        // Index 5 is CLM, after ISA, GS, ST, NM1 and N3; doubled delimiters yield empty elements.
        Assert.Equal(new[] { "CLM", "A1", "100", "", "", "11:B:1", "Y", "A", "Y", "Y" }, edi.Segments[5]);
        Assert.Throws<InvalidDataException>(() => new CEdiFile(Write("NM1*85~")));
    }

    [Fact]
    public void TreeParsesTheHipaaInterchangeAndKeepsTheOtherRaw()
    {
        clsNodeD root = Tree();
        clsNodeD hipaa = (clsNodeD)root.Nodes[0], other = (clsNodeD)root.Nodes[1];
        Assert.Equal(9, hipaa.Nodes.Count);
        Assert.False(clsTreeD.UnParsedTransmission(hipaa));
        Assert.True(clsTreeD.UnParsedTransmission(other));
        Assert.Empty(other.Nodes);
        Assert.Equal("BEG*00*SA*PO1**20260101", other.Segments[3]);
    }

    [Fact]
    public void AddSegmentPutsTheNewNodeNextToItsAnchor()
    {
        HipaaSchema hipaa = new HipaaSchema();
        // Node 3 of the 837 is NM1.
        clsNodeD anchor = (clsNodeD)Transmission837().Nodes[3];
        clsNodeD after = MainEdit.AddSegment(anchor, false, "REF", hipaa);
        clsNodeD before = MainEdit.AddSegment(anchor, true, "NTE", hipaa);
        Assert.Same(after, anchor.NextNode);
        Assert.Same(before, anchor.PrevNode);
        // One slot for the segment ID plus one for each schema element.
        Assert.Equal(hipaa.SegDef("NTE").DEs.Count + 1, before.DataElements.Length);
    }

    [Fact]
    public void DeleteSegmentRemovesASegmentAndThrowsForAForeignNode()
    {
        clsNodeD transmission = Transmission837();
        // Node 4 is N3.
        TreeNode n3 = transmission.Nodes[4];
        Assert.True(MainEdit.DeleteSegment(n3));
        Assert.False(transmission.Nodes.Contains(n3));
        TreeNode foreign = transmission.Nodes.Add("foreign");
        // Assert.Throws needs exactly Exception, not a subtype.
        Assert.Throws<Exception>(() => MainEdit.DeleteSegment(foreign));
    }

    [Fact]
    public void SaveWritesTheEditedTreeBack()
    {
        string file = Write(Sample);
        CEdiFile edi = new CEdiFile(file);
        clsNodeD root = clsTreeD.BuildTree(edi, file, new HipaaSchema());
        clsNodeD transmission = (clsNodeD)root.Nodes[0];
        // The REF lands at index 4 and pushes N3 to index 5, so the expected text has N3 replaced
        // by REF.
        MainEdit.AddSegment((clsNodeD)transmission.Nodes[3], false, "REF", new HipaaSchema()).DataElements = new[] { "REF", "EI", "123" };
        MainEdit.DeleteSegment(transmission.Nodes[5]);
        MainEdit.ReParseEdiSegments(root, edi);
        edi.Save(file);
        // The raw 850 interchange is written back unchanged, and the newlines become
        // Environment.NewLine because WriteAllLines ends each line with it.
        Assert.Equal(Sample.Replace("N3*1 MAIN ST", "REF*EI*123").Replace("\n", Environment.NewLine), File.ReadAllText(file));
    }
}
