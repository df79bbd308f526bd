/*
 * Keeps one Lucene index per item type, each item a tab-separated line of name=value fields, plus
 * a token tree of state and city names built from listings. When started as a Windows service it
 * also opens a WCF host for the NCIndex type. Writer opens each index on first use and, for
 * listings, fills the region tree from every live document; AddOrUpdateItem replaces an item by id
 * and extends that tree. Search first strips known region words from the text with FindRegion,
 * then builds one Boolean query and pages the stored fields into a DataSet. The writers dictionary
 * is the lock guarding writer creation, writes and the region tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace NCIndex
{
    /// <summary>
    /// The NCIndex service: keeps the listing, inactive, agent and office indexes and the region
    /// tree, and hosts NCIndex over WCF.
    /// </summary>
    public class IndexManager : ServiceBase
    {
        /// <summary>
        /// One analyzer both indexes the text field and tokenizes queries and region names, so both
        /// sides produce the same lowercased terms.
        /// </summary>
        static readonly Analyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
        /// <summary>
        /// Open writers keyed by item type; the dictionary is also the lock object for writes and
        /// for the region tree.
        /// </summary>
        static readonly Dictionary<string, IndexWriter> writers = new Dictionary<string, IndexWriter>();
        /// <summary>
        /// Root of the region tree, where each level is keyed by one token of a name; it is null
        /// until the listing writer is first opened.
        /// </summary>
        static RegionIndex regions;
        ServiceHost host;

        public IndexManager()
        {
            ServiceName = "NCIndex";
        }

        protected override void OnStart(string[] args)
        {
            // Every line of the file is indexed as a listing before the host opens, so any field
            // lacking '=' (an empty line is one such field) makes AddOrUpdateItem throw and the
            // start fails.
            string incoming = Resolve(Properties.Settings.Default.Incomming_Listings);
            if (File.Exists(incoming))
            {
                foreach (string line in File.ReadAllLines(incoming))
                {
                    AddOrUpdateItem("listing", line);
                }
            }
            host = new ServiceHost(typeof(NCIndex));
            host.Open();
        }

        protected override void OnStop()
        {
            // Closing the host before the writers stops new requests first; clearing the
            // dictionary lets a later Writer call reopen the indexes and rebuild the region tree.
            host.Close();
            lock (writers)
            {
                foreach (IndexWriter writer in writers.Values)
                {
                    writer.Dispose();
                }
                writers.Clear();
            }
        }

        static string Resolve(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        /// The writer of the index that holds items of this type, opened (and the region tree built
        /// from the listings) on first use.
        /// </summary>
        static IndexWriter Writer(string type)
        {
            lock (writers)
            {
                IndexWriter writer;
                // Holding the lock keeps two concurrent first requests for one type from opening
                // two writers.
                if (writers.TryGetValue(type, out writer)) { return writer; }
                string dir;
                switch (type)
                {
                    case "listing": dir = Properties.Settings.Default.INDEX_DIR; break;
                    case "inactive": dir = Properties.Settings.Default.INDEX_DIRinactive; break;
                    case "agent": dir = Properties.Settings.Default.INDEX_DIRagents; break;
                    case "office": dir = Properties.Settings.Default.INDEX_DIRoffices; break;
                    // Any other type, such as "nosuchtype" in the tests, throws before any index
                    // is touched.
                    default: throw new ArgumentException("Unknown item type: " + type);
                }
                writer = new IndexWriter(FSDirectory.Open(Resolve(dir)), new IndexWriterConfig(LuceneVersion.LUCENE_48, analyzer));
                // Committing at once leaves a commit point even in a newly created, empty index.
                writer.Commit();
                writers.Add(type, writer);
                if (type == "listing")
                {
                    regions = new RegionIndex();
                    // The near-real-time reader sees the writer's current state; a null live-docs
                    // set means nothing is deleted, so every slot below MaxDoc is read.
                    using (DirectoryReader reader = DirectoryReader.Open(writer, true))
                    {
                        IBits live = MultiFields.GetLiveDocs(reader);
                        for (int i = 0; i < reader.MaxDoc; i++)
                        {
                            if (live == null || live.Get(i)) { AddRegions(reader.Document(i)); }
                        }
                    }
                }
                return writer;
            }
        }

        /// <summary>
        /// Indexes one tab-separated line of name=value fields, replacing the item with the same id.
        /// </summary>
        public static void AddOrUpdateItem(string type, string item)
        {
            IndexWriter writer = Writer(type);
            Document doc = new Document();
            foreach (string field in item.Split('\t'))
            {
                // Splitting at the first '=' keeps later ones in the value, so "desc=a=b" gives
                // value "a=b"; a field with no '=' yields one element and nameValue[1] throws.
                string[] nameValue = field.Split(new[] { '=' }, 2);
                // StringField indexes the whole value as one unanalyzed term, so id lookups and
                // filters need the exact case and spelling.
                doc.Add(new StringField(nameValue[0], nameValue[1], Field.Store.YES));
            }
            // The analyzed text field joins every field value, ids included, so a search word can
            // match inside any field; it is not stored, so it never appears in results.
            doc.Add(new TextField("text", string.Join(" ", doc.Fields.Select(f => f.GetStringValue())), Field.Store.NO));
            lock (writers)
            {
                // UpdateDocument deletes every document with this id term and adds the new one,
                // which is how an item is replaced; each write is committed on its own.
                writer.UpdateDocument(new Term("id", doc.Get("id")), doc);
                writer.Commit();
                // Region names are only ever added here; a replaced listing's old state or city
                // stays in the tree.
                if (type == "listing") { AddRegions(doc); }
            }
        }

        static void AddRegions(Document listing)
        {
            // States get type "3" and no parent, cities type "4" with their state id as parent; a
            // listing missing one name or id adds only the other.
            AddRegion(listing.Get("state"), listing.Get("stateid"), "3", "");
            AddRegion(listing.Get("city"), listing.Get("cityid"), "4", listing.Get("stateid"));
        }

        static void AddRegion(string name, string id, string type, string parent)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(id)) { return; }
            RegionIndex node = regions;
            // Each token descends one level, creating nodes as needed, so "New York" ends at the
            // node reached by "new" then "york".
            foreach (string token in Tokens(name))
            {
                RegionIndex child;
                if (!node.TryGetValue(token, out child)) { node.Add(token, child = new RegionIndex()); }
                node = child;
            }
            // Ids are keys on the final node, so re-adding an id overwrites its entry, and a state
            // and a city with the same name, such as S36 and C200 for "New York", share one node.
            node.RegionIDmeta[id] = new Dictionary<string, string> { { "type", type }, { "parent", parent } };
        }

        static List<string> Tokens(string text)
        {
            List<string> tokens = new List<string>();
            using (TokenStream stream = analyzer.GetTokenStream("text", text))
            {
                ICharTermAttribute term = stream.AddAttribute<ICharTermAttribute>();
                // The TokenStream contract needs Reset before the first IncrementToken and End
                // after the last; disposing the stream lets the shared analyzer hand out its next
                // one.
                stream.Reset();
                while (stream.IncrementToken()) { tokens.Add(term.ToString()); }
                stream.End();
            }
            return tokens;
        }

        public static void GetRegion(ref string q, ref string dbg, out string bestID, out string bestString)
        {
            string stateid, cityid;
            FindRegion(ref q, ref dbg, out stateid, out cityid, out bestString);
            bestID = cityid != "" ? cityid : stateid;
        }

        /// <summary>
        /// Walks the region tree from each token of q, leaving in q the words no region matched.
        /// </summary>
        static void FindRegion(ref string q, ref string dbg, out string stateid, out string cityid, out string bestString)
        {
            // Called only to ensure the region tree has been built from the listing index, because
            // regions is null before that.
            Writer("listing");
            List<string> tokens = Tokens(q);
            bool[] matched = new bool[tokens.Count];
            Dictionary<string, int> dic = new Dictionary<string, int>();
            string statePath = "", cityPath = "";
            stateid = cityid = "";
            lock (writers)
            {
                for (int i = 0; i < tokens.Count; i++)
                {
                    RegionIndex node = regions;
                    // A walk starts at each token i and follows tokens[j] down the tree until a
                    // token has no child; nodes without ids only continue it, so "new" alone
                    // records nothing.
                    for (int j = i; j < tokens.Count && node.TryGetValue(tokens[j], out node); j++)
                    {
                        if (node.RegionIDmeta.Count == 0) { continue; }
                        string path = string.Join(" ", tokens.GetRange(i, j - i + 1));
                        string state = stateid, city = cityid;
                        // AddToResults may change stateid and cityid; comparing them with the
                        // saved copies records the path that set each one.
                        node.AddToResults(path, ref dic, ref stateid, ref cityid);
                        if (state != stateid) { statePath = path; }
                        if (city != cityid) { cityPath = path; }
                        for (int k = i; k <= j; k++) { matched[k] = true; }
                    }
                }
            }
            bestString = cityid != "" ? cityPath : statePath;
            // After a listing with state MA and city Boston, "condo Boston MA" gives tokens condo,
            // boston, ma; the last two reach region nodes, so q becomes "condo", lowercased and
            // without stop words.
            q = string.Join(" ", tokens.Where((t, k) => !matched[k]));
            dbg = string.Join(", ", dic.Select(kv => kv.Key + ":" + kv.Value));
        }

        public static System.Data.DataSet Search(string type, string text, Dictionary<string, string> filters, string notIn, string stateRestrict, int pos, int rows)
        {
            IndexWriter writer = Writer(type);
            string dbg = null, stateid, cityid, bestString;
            FindRegion(ref text, ref dbg, out stateid, out cityid, out bestString);
            BooleanQuery query = new BooleanQuery();
            // The match-all clause keeps the query matching when every other clause is absent or
            // MUST_NOT, since prohibited clauses alone match nothing.
            query.Add(new MatchAllDocsQuery(), Occur.MUST);
            if (cityid != "") { query.Add(new TermQuery(new Term("cityid", cityid)), Occur.MUST); }
            else if (stateid != "") { query.Add(new TermQuery(new Term("stateid", stateid)), Occur.MUST); }
            foreach (string word in Tokens(text))
            {
                query.Add(new TermQuery(new Term("text", word)), Occur.MUST);
            }
            foreach (KeyValuePair<string, string> filter in filters)
            {
                query.Add(new TermQuery(new Term(filter.Key, filter.Value)), Occur.MUST);
            }
            if (stateRestrict != "") { query.Add(new TermQuery(new Term("stateid", stateRestrict)), Occur.MUST); }
            // An empty notIn yields one empty id, which excludes only items whose id is empty.
            foreach (string id in notIn.Split(','))
            {
                query.Add(new TermQuery(new Term("id", id.Trim())), Occur.MUST_NOT);
            }
            System.Data.DataSet result = new System.Data.DataSet();
            System.Data.DataTable results = result.Tables.Add("results");
            using (DirectoryReader reader = DirectoryReader.Open(writer, true))
            {
                IndexSearcher searcher = new IndexSearcher(reader) { Similarity = new Similarity() };
                // pos is 1-based: pos 2 with rows 1 collects the top two hits and skips the first.
                // TotalHits still counts every match.
                TopDocs hits = searcher.Search(query, pos - 1 + rows);
                foreach (ScoreDoc hit in hits.ScoreDocs.Skip(pos - 1))
                {
                    Document doc = searcher.Doc(hit.Doc);
                    // Columns appear as new field names are seen, so rows added earlier hold
                    // DBNull in the newer columns.
                    foreach (IIndexableField field in doc.Fields.Where(f => !results.Columns.Contains(f.Name)))
                    {
                        results.Columns.Add(field.Name);
                    }
                    System.Data.DataRow row = results.Rows.Add();
                    foreach (IIndexableField field in doc.Fields) { row[field.Name] = field.GetStringValue(); }
                }
                result.Tables.Add("total").Columns.Add("count", typeof(int));
                result.Tables["total"].Rows.Add(hits.TotalHits);
            }
            return result;
        }
    }
}
