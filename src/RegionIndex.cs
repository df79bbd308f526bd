/*
 * Nests regions as a string-keyed tree whose nodes hold metadata per region id; AddToResults turns
 * that metadata into state and city ids for a path.
 */
using System.Collections.Generic;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Index;
using NCKO;

namespace NCIndex
{
    public class RegionIndex : Dictionary<string, RegionIndex>
    {
        public Dictionary<string, Dictionary<string, string>> RegionIDmeta = new Dictionary<string, Dictionary<string, string>>();


        /// <summary>
        /// Returns false without change once dic holds over 1000 paths or already holds pathstring.
        /// Otherwise the first type "3" id fills an empty pstateid, the first other type "4" id
        /// fills an empty pcityid, and the path maps to the type of the last entry scanned.
        /// </summary>
        public bool AddToResults(string pathstring, ref Dictionary<string, int> dic, ref string pstateid, ref string pcityid)
        {
            if (dic.Count > 1000) { return false; }
            bool foundsomething = false;
            if (!dic.ContainsKey(pathstring))
            {

                foreach (var kv in RegionIDmeta)
                {
                    string id = kv.Key;
                    string type = kv.Value["type"];
                    string parent = kv.Value["parent"];

                    if ((pstateid == "") && (type == "3"))
                    {
                        foundsomething = true;
                        pstateid = id;
                    }
                    else if ((pcityid == "") && (id != pstateid) && (type == "4"))
                    {
                        foundsomething = true;
                        pcityid = id;
                    }
                    dic[pathstring] = int.Parse(type);
                }
            }
            return foundsomething;

        }
    }
}
