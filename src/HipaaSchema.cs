/*
 * Loads segment definitions from Hipaa.txt in the application folder, one line per segment giving
 * an ID and an element count, and answers lookups by segment ID, with null for an unknown ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calvirix.Hipaa.Data
{
    enum SDNode { DFile, DTransmission, DSeg }

    class SegmentDef
    {
        public List<string> DEs;
    }

    // Hipaa.txt: a segment ID and its element count a line.
    class HipaaSchema
    {
        readonly Dictionary<string, SegmentDef> defs = new Dictionary<string, SegmentDef>();

        public HipaaSchema()
        {
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hipaa.txt")))
            {
                string[] sa = line.Split(' ');
                // Element names are the ID plus a two-digit position, so "N3 2" yields N301 and
                // N302; a repeated ID keeps the definition from its last line.
                defs[sa[0]] = new SegmentDef { DEs = Enumerable.Range(1, int.Parse(sa[1])).Select(i => sa[0] + i.ToString("00")).ToList() };
            }
        }

        public IEnumerable<string> SegmentIDs => defs.Keys;

        public SegmentDef SegDef(string sID) => defs.TryGetValue(sID, out SegmentDef d) ? d : null;
    }
}
