/*
 * Tests the index service mostly through NCIndex.GetServiceData with request DataSets built by
 * Call; one test writes items straight through IndexManager, and one starts the Windows service
 * and calls its WCF endpoint. All tests share IndexManager's static writers, its region tree and
 * one data folder, so each test uses its own item ids.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace NCIndex.Tests
{
    public class NCIndexTests
    {
        static NCIndexTests()
        {
            // Mono reads application settings from the entry assembly's config, which a test host lacks.
            Properties.Settings.Default["Incomming_Listings"] = "data/listings.txt";
            // Only the listing and office directories are redirected; the inactive and agent
            // indexes keep their configured paths.
            Properties.Settings.Default["INDEX_DIR"] = "data/active";
            Properties.Settings.Default["INDEX_DIRoffices"] = "data/offices";
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            // The static constructor runs once per test process, so each run starts with empty
            // indexes and no incoming file.
            if (Directory.Exists(data)) { Directory.Delete(data, true); }
        }

        // Each array is one request table: its name, then the cells of its single row.
        static System.Data.DataSet Call(params string[][] tables)
        {
            System.Data.DataSet request = new System.Data.DataSet();
            foreach (string[] table in tables)
            {
                System.Data.DataTable dt = request.Tables.Add(table[0]);
                // Columns are added without names, so they get DataTable's default names, Column1,
                // Column2 and so on, and cells are told apart only by position.
                foreach (string cell in table.Skip(1)) { dt.Columns.Add(); }
                dt.Rows.Add(table.Skip(1).ToArray<object>());
            }
            return new NCIndex().GetServiceData(request);
        }

        static string[] Ids(System.Data.DataSet result)
        {
            return result.Tables["results"].Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString()).ToArray();
        }

        [Fact]
        public void UpsertThenSearchFindsTheListingAndReplacesItById()
        {
            Assert.Equal("OK", Call(new[] { "upsertlisting", "id=U1\tdesc=granite kitchen" }).Tables["status"].Rows[0][0]);
            Assert.Equal(new[] { "U1" }, Ids(Call(new[] { "search", "listing", "granite" })));
            Call(new[] { "upsertlisting", "id=U1\tdesc=marble kitchen" });
            // After the replace, "granite" finds nothing because UpdateDocument removed the old
            // U1.
            Assert.Empty(Ids(Call(new[] { "search", "listing", "granite" })));
            System.Data.DataSet result = Call(new[] { "search", "listing", "marble" });
            Assert.Equal("marble kitchen", result.Tables["results"].Rows[0]["desc"]);
            Assert.Equal(1, result.Tables["total"].Rows[0]["count"]);
        }

        [Fact]
        public void RegionGivesTheCityAndLeavesTheOtherWords()
        {
            Call(new[] { "upsertlisting", "id=R1\tstate=MA\tstateid=S25\tcity=Boston\tcityid=C100" });
            // "condo" is left over, the city wins over the state, and the matched path comes back
            // lowercased as "boston".
            System.Data.DataRow address = Call(new[] { "region", "condo Boston MA" }).Tables["address"].Rows[0];
            Assert.Equal(new object[] { "C100", "boston", "condo" }, address.ItemArray.Take(3));
        }

        [Fact]
        public void RegionMatchesACityNamedLikeItsState()
        {
            // State and city share a name, so both ids sit on the node reached by "new" then
            // "york"; the expected C200 shows the city is preferred.
            Call(new[] { "upsertlisting", "id=N1\tstate=New York\tstateid=S36\tcity=New York\tcityid=C200" });
            System.Data.DataRow address = Call(new[] { "region", "loft new york" }).Tables["address"].Rows[0];
            Assert.Equal(new object[] { "C200", "new york", "loft" }, address.ItemArray.Take(3));
        }

        [Fact]
        public void SearchAppliesRegionFiltersExclusionsStateAndPaging()
        {
            Call(new[] { "upsertlisting", "id=F1\tbeds=2\tstate=MA\tstateid=S25\tcity=Boston\tcityid=C100\tdesc=studio" });
            Call(new[] { "upsertlisting", "id=F2\tbeds=2\tstate=MA\tstateid=S25\tcity=Boston\tcityid=C100\tdesc=studio" });
            Call(new[] { "upsertlisting", "id=F3\tbeds=1\tstate=MA\tstateid=S25\tcity=Boston\tcityid=C100\tdesc=studio" });
            Call(new[] { "upsertlisting", "id=F4\tbeds=2\tstate=MA\tstateid=S25\tcity=Salem\tcityid=C101\tdesc=studio" });
            string[] beds = { "filters", "beds", "2" };
            // With beds=2, "boston" narrows to city C100, leaving F1 and F2, since F3 has one bed
            // and F4 is in Salem; "ma" narrows only to state S25, adding F4.
            Assert.Equal(new[] { "F1", "F2" }, Ids(Call(new[] { "search", "listing", "studio boston" }, beds)).OrderBy(id => id));
            Assert.Equal(3, Ids(Call(new[] { "search", "listing", "studio ma" }, beds)).Length);
            // The assertions expect the third paging cell to exclude F1 and the fourth to restrict
            // the state; S99 matches nothing, as every item is in S25.
            Assert.Equal(new[] { "F2" }, Ids(Call(new[] { "search", "listing", "studio boston" }, beds, new[] { "paging", "1", "25", "F1", "S25" })));
            Assert.Empty(Ids(Call(new[] { "search", "listing", "studio boston" }, beds, new[] { "paging", "1", "25", "", "S99" })));
            // Page 2 of size 1 returns one row while the total still counts both matches.
            System.Data.DataSet page = Call(new[] { "search", "listing", "studio boston" }, beds, new[] { "paging", "2", "1", "", "" });
            Assert.Single(Ids(page));
            Assert.Equal(2, page.Tables["total"].Rows[0]["count"]);
        }

        [Fact]
        public void ARepeatedWordScoresNoHigherThanOnce()
        {
            IndexManager.AddOrUpdateItem("office", "id=O1\tname=spa deck");
            IndexManager.AddOrUpdateItem("office", "id=O2\tname=spa spa");
            // O1 stays first only if the doubled "spa" does not raise O2's score above O1's.
            Assert.Equal(new[] { "O1", "O2" }, Ids(Call(new[] { "search", "office", "spa" })));
        }

        [Fact]
        public void BadRequestsGiveNullOrAnErrorTable()
        {
            Assert.Null(new NCIndex().GetServiceData(new System.Data.DataSet()));
            Assert.Null(Call(new[] { "unknown", "x" }));
            // A non-numeric paging cell and an unknown type each yield a dataset whose first table
            // is named error.
            Assert.Equal("error", Call(new[] { "search", "listing", "x" }, new[] { "filters", "a", "b" }, new[] { "paging", "one", "25", "", "" }).Tables[0].TableName);
            Assert.Equal("error", Call(new[] { "search", "nosuchtype", "x" }).Tables[0].TableName);
        }

        /// <summary>
        /// Exposes the service's protected start and stop handlers to the test.
        /// </summary>
        class Service : IndexManager
        {
            public void Start() { OnStart(null); }
            public void Finish() { OnStop(); }
        }

        [Fact]
        public void ServiceIndexesTheIncomingFileAndAnswersAtItsEndpoint()
        {
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            // The file is written before Start so that OnStart indexes W1; File.ReadAllLines
            // yields no empty final entry for the trailing newline.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/listings.txt"), "id=W1\tstate=Texas\tstateid=S48\tcity=Austin\tcityid=C300\tdesc=ranch\n");
            Service service = new Service();
            service.Start();
            try
            {
                System.Data.DataSet request = new System.Data.DataSet();
                request.Tables.Add("search").Columns.Add("type");
                request.Tables[0].Columns.Add("text");
                // In "ranch in austin", "in" is a stop word, "austin" matches city C300 and
                // "ranch" is left to match the text field.
                request.Tables[0].Rows.Add("listing", "ranch in austin");
                NCKO.INCIndex client = new ChannelFactory<NCKO.INCIndex>(new BasicHttpBinding(), "http://localhost:8733/NCIndex").CreateChannel();
                System.Data.DataSet result = client.GetServiceData(request);
                foreach (System.Data.DataTable t in result.Tables) Console.Error.WriteLine(t.TableName + " " + t.Rows.Count + " " + t.Columns.Count + " " + string.Join(",", t.Rows.Cast<System.Data.DataRow>().SelectMany(r => r.ItemArray)));
                Assert.Equal("W1", result.Tables["results"].Rows[0]["id"]);
                Assert.Equal("C300", result.Tables["address"].Rows[0]["bestid"]);
            }
            finally
            {
                // Stopping in finally closes the host and disposes the writers even after a failed
                // assertion; later tests reopen them.
                service.Finish();
            }
        }
    }
}
