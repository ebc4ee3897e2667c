/*
 * Checks that every table downloads from the local test server started by TestHost and that the
 * lookup helpers built from the table rows answer as expected. Load picks the download call by
 * table, runs the coroutine on the frame loop and reports which callback fired. Other tests seed
 * rows with TableManager.Apply and rebuild the lookups with SetHelper, in that order, before
 * querying them.
 */
using System.IO;
using NORNERIO.Table;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TableTests
    {
        const string Base = "http://127.0.0.1:5080/tables/";

        public TableTests() { TestHost.EnsureServer(); }

        /// <summary>
        /// The appsettings table is fetched by path alone, and every other table through the
        /// versioned call with "v1". Each callback only sets a flag. The value TestHost.Run returns
        /// is ignored, so a coroutine that never ends shows up here as neither flag being set.
        /// </summary>
        static bool Load(TableManager.TableName name, out bool failed)
        {
            bool ok = false, fail = false;
            var file = TableManager.GetTableFileName(name);
            TestHost.Run(name == TableManager.TableName.appsettings
                ? TableManager.Instance.LoadPathData(Base, file, name, () => fail = true, () => ok = true)
                : TableManager.Instance._LoadData(Base, "v1", file, name, () => fail = true, () => ok = true));
            failed = fail;
            return ok;
        }

        [Fact]
        public void DownloadsEveryTableAndBuildsItsIndex()
        {
            foreach (TableManager.TableName name in System.Enum.GetValues(typeof(TableManager.TableName)))
            {
                Assert.True(Load(name, out var failed), name + " not loaded");
                Assert.False(failed);
            }
            // The downloaded appsettings must point back at the local server and carry the same
            // table version that Load passed in.
            Assert.Equal("http://127.0.0.1:5080", TableManager.Instance.appsettingsTable.Public[0].accountServerUrl);
            Assert.Equal("v1", TableManager.Instance.appsettingsTable.Public[0].TableVer);
            var first = TableManager.Instance.capooinfoTable[0];
            // The helper lookup by id must return the same row the table holds at index 0.
            Assert.Equal(first.body, CapooInfoHelper.GetByID(first.id).body);
            Assert.NotNull(ConstStringHelper.GetByID("LanguageName"));
            Assert.NotEmpty(TableManager.Instance.achievementnamesTable);
        }

        [Fact]
        public void FailedDownloadRunsFailActionAndKeepsTheTable()
        {
            // Seeds a single known row so the test can show that neither failed download below
            // replaces it.
            TableManager.Apply(TableManager.TableName.GameTime, "[{\"id\":\"kept\",\"GameTime\":\"5\"}]");
            bool ok = false, failed = false;
            TestHost.Run(TableManager.Instance._LoadData(Base, "v1", "no_such_table", TableManager.TableName.GameTime, () => failed = true, () => ok = true));
            Assert.True(failed);
            Assert.False(ok);
            ok = failed = false;
            // Port 1 is an address where the test expects the request itself to fail, as opposed
            // to the missing file requested above.
            TestHost.Run(TableManager.Instance.LoadPathData("http://127.0.0.1:1/", "gametime", TableManager.TableName.GameTime, () => failed = true, () => ok = true));
            Assert.True(failed);
            Assert.False(ok);
            Assert.Equal("kept", TableManager.Instance.gametimeTable[0].id);
        }

        [Fact]
        public void LookupsFollowTheirRules()
        {
            // Two rows share one id. The lookup returns the first one, and an unknown id returns
            // null.
            TableManager.Apply(TableManager.TableName.CapooName, "[{\"collectID\":\"dup\",\"en\":\"first\"},{\"collectID\":\"dup\",\"en\":\"second\"}]");
            TableManager.SetHelper(TableManager.TableName.CapooName);
            Assert.Equal("first", CapooNameHelper.GetByID("dup").en);
            Assert.Null(CapooNameHelper.GetByID("none"));

            // The row's start text is matched eight hours later than the DateTime built from the
            // same digits. The lookup includes the row only once the query time is strictly past
            // that, so the exact instant misses and one second later hits.
            TableManager.Apply(TableManager.TableName.CapooUpgradeSet, "[{\"productCode\":\"p1\",\"startTime\":\"2030/01/01:00:00:00\"}]");
            TableManager.SetHelper(TableManager.TableName.CapooUpgradeSet);
            var shifted = new System.DateTime(2030, 1, 1, 8, 0, 0);
            Assert.DoesNotContain("p1", CapooUpgradeSetHelper.GetByStartTime(shifted));
            Assert.Contains("p1", CapooUpgradeSetHelper.GetByStartTime(shifted.AddSeconds(1)));

            TableManager.Apply(TableManager.TableName.CapooAction, "[{\"action_name\":\"probe_a\"},{\"action_name\":\"probe_b\"}]");
            TableManager.SetHelper(TableManager.TableName.CapooAction);
            // A named key returns only the matching action, while an empty key returns a set that
            // also holds the other action.
            Assert.Equal(new[] { "probe_a" }, CapooActionHelper.GetByKey("probe_a").ToArray());
            Assert.Contains("probe_b", CapooActionHelper.GetByKey(""));

            // The generic helper indexes by position. Index 1 of two items is "b", and index 2 is
            // out of range and returns null.
            Helper<string>.SetHelper(new[] { "a", "b" });
            Assert.Equal("b", Helper<string>.GetByID(1));
            Assert.Null(Helper<string>.GetByID(2));

            TableManager.ReadCountryCodeTable(new TextAsset(File.ReadAllText(Path.Combine(TestHost.TablesDir, "countrycodes.json"))));
            Assert.Contains(TableManager.Instance.countrycodesTable, c => c.code == 886 && c.abbreviation == "TW");
        }

        [Fact]
        public void EmptyTableLeavesTheIndex()
        {
            TableManager.Apply(TableManager.TableName.CapooInfo, "[{\"id\":\"kept_row\"}]");
            TableManager.SetHelper(TableManager.TableName.CapooInfo);
            // Applying an empty array and rebuilding must leave the lookup built from the earlier
            // row in place.
            TableManager.Apply(TableManager.TableName.CapooInfo, "[]");
            TableManager.SetHelper(TableManager.TableName.CapooInfo);
            Assert.NotNull(CapooInfoHelper.GetByID("kept_row"));
        }
    }
}
