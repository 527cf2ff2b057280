/*
 * Checks that StorageManager persists fields, task records, reference lines and settings to a
 * database in a temporary folder unique to each test instance. Each test builds shapes from metre
 * offsets with CreateModule and adds items through the manager's handlers. It then calls Restart,
 * which closes the database and reloads it from disk, so the assertions check what was written
 * rather than what is in memory. Restart must run before any handler is touched, because it opens
 * the database and calls LoadAll for the given plan. The last test drives one handler's list from
 * two threads at once.
 */
using System;
using System.IO;
using System.Linq;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>
    /// Fields, task records and reference lines kept by StorageManager in a folder of this machine,
    /// as the app's service creates it.
    /// </summary>
    public class ItemsTests : IDisposable
    {
        /// <summary>
        /// Every point CreateModule builds uses this one zone, so all easting and northing values
        /// in a test are comparable in metres.
        /// </summary>
        private static readonly UtmZone Zone = new UtmZone(35.2, 139.4);
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own folder and
        /// database; the "N" format gives the GUID as hex digits without hyphens.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "items-" + Guid.NewGuid().ToString("N"));
        private readonly Android.App.Application _App = new Android.App.Application();
        /// <summary>
        /// Stays null until the first Restart, which is why Dispose uses the null-conditional call.
        /// </summary>
        private StorageManager _StorageManager;

        public void Dispose()
        {
            // The manager is closed before the folder, with its database file, is deleted
            // recursively.
            _StorageManager?.CloseDB();
            Directory.Delete(_Folder, true);
        }

        /// <summary>
        /// Starts the storage as the service does: a new StorageManager on the folder, the database
        /// opened and everything loaded for the plan.
        /// </summary>
        private StorageManager Restart(PlanEnum plan = PlanEnum.Standard)
        {
            // The previous manager is closed before a new one opens on the same folder, so the
            // reload sees only what reached the database.
            _StorageManager?.CloseDB();
            _StorageManager = new StorageManager(_App, _Folder);
            _StorageManager.OpenDB();
            // The plan decides what LoadAll keeps; under Free, task records older than 48 hours
            // are not loaded.
            _StorageManager.LoadAll(plan);
            return _StorageManager;
        }

        /// <summary>
        /// xy holds easting and northing offset pairs added to 400000 and 3900000; for example,
        /// (100, 50) becomes the point (400100, 3900050).
        /// </summary>
        private static GeoInfoModule CreateModule(Shape shape, string name, params double[] xy)
        {
            for (int i = 0; i < xy.Length; i += 2)
                shape.AddNew(new UtmPoint(400000 + xy[i], 3900000 + xy[i + 1], 0, Zone));
            return new GeoInfoModule(shape) { Name = name };
        }

        [Fact]
        public void FieldsAreAddedUpdatedRemovedAndKeptAcrossRestarts()
        {
            var storage = Restart();
            // North is a 100 by 50 rectangle, so its area is 5000 square metres; south is a
            // three-point triangle.
            var north = new FieldItem(CreateModule(new Polygon(), "north", 0, 0, 100, 0, 100, 50, 0, 50), string.Empty, "session");
            var south = new FieldItem(CreateModule(new Polygon(), "south", 0, -100, 30, -100, 30, -70), string.Empty, "session");
            storage.FieldItemHandler.Add(north, true);
            storage.FieldItemHandler.Add(south, true);
            // The filtered list keeps the order in which the items were added.
            Assert.Equal(new[] { "north", "south" }, storage.FieldItemHandler.List.CreateFilteredList().List.Select(f => f.Name));

            north.Name = "north field";
            // The rename was made directly on the item, and SaveAll writes it to the database.
            storage.SaveAll();
            storage.FieldItemHandler.Remove(south.ModuleKey);
            Assert.Equal(new[] { "north field" }, storage.FieldItemHandler.List.CreateFilteredList().List.Select(f => f.Name));

            storage = Restart();
            var field = Assert.Single(storage.FieldItemHandler.List.CreateFilteredList().List);
            Assert.Equal("north field", field.Name);
            // Abs keeps the check independent of the sign the area takes from the order of the
            // points.
            Assert.Equal(5000.0, Math.Abs(field.Area), 3);
            Assert.Equal(4, field.Module.Shape.Count);
            // The widest corner is 400000 + 100.
            Assert.Equal(400100.0, field.ShapeMaxUtmPoint.X, 3);

            // The removed field stays in the table marked for deletion on the next sync.
            var session = new ConnectSession(_App);
            // Both filters come from the session: All includes rows flagged for deletion and
            // ExcludeDeleteFlaged leaves them out; each is appended to a raw SELECT with its own
            // arguments.
            var all = QueryArgumentBuilder.CreateFrom(FetchMode.All, session);
            var exceptDeleted = QueryArgumentBuilder.CreateFrom(FetchMode.ExcludeDeleteFlaged, session);
            var listed = storage.DB.Query<FieldItem>("SELECT * FROM FieldItems" + all.Condition, all.Arguments);
            // The names are sorted because the query's row order isn't asserted.
            Assert.Equal(new[] { "north field", "south" }, listed.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(BehaviorOnSyncEnum.Delete, listed.Single(f => f.Name == "south").BehaviorOnSyncConnect);
            Assert.Equal("north field", storage.DB.Query<FieldItem>("SELECT * FROM FieldItems" + exceptDeleted.Condition, exceptDeleted.Arguments).Single().Name);
        }

        [Fact]
        public void TaskRecordIsLoadedBackWithItsTrackAndKeptForThePlansRetention()
        {
            var storage = Restart();
            var track = new Polyline();
            // The Speed attribute is registered on the polyline before the points exist; its
            // values are set per point after CreateModule has added them.
            var speed = track.AddNumericAttributeInfo("Speed", "km/h", "0.0", "Speed");
            var module = CreateModule(track, "work", 0, 0, 10, 0, 20, 5);
            for (int i = 0; i < track.Count; i++)
                track.SetNumericAttributeValue(track[i], speed, 4.5f + i);
            var record = new TaskRecordItem(module, string.Empty, "session", "props", BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false)
            {
                FieldName = "north",
                DistanceOnStarted = 100,
                DistanceOnEnded = 125,
                WorkedAreaOnEnded = 60,
            };
            record.SectionWidthList[1] = 2.5;
            storage.TaskRecordItemHandler.Add(record, true);

            var old = new TaskRecordItem(CreateModule(new Polyline(), "old", 0, 0, 10, 10), string.Empty, "session", "props-old", BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false);
            // Three days old is beyond Free's 48 hours but still within Standard's retention.
            old.CreatedDateTime = DateTime.Now.AddDays(-3);
            storage.TaskRecordItemHandler.Add(old, true);

            storage = Restart();
            var loaded = storage.TaskRecordItemHandler.List.ItemListArray.Single(r => r.Name == "work");
            Assert.True(loaded.Complete);
            Assert.Equal("north", loaded.FieldName);
            // Distance is derived from the two odometer values: 125 - 100 = 25.
            Assert.Equal(25.0, loaded.Distance);
            Assert.Equal(60.0, loaded.WorkedArea);
            Assert.Equal(2.5, loaded.SectionWidthList[1]);
            var points = loaded.Module.Shape;
            Assert.Equal(3, points.Count);
            // The third point's easting is 400000 + 20.
            Assert.Equal(400020.0, points[2].UtmPoint.X, 3);
            Assert.Equal(new[] { 4.5f, 5.5f, 6.5f }, Enumerable.Range(0, 3).Select(i => points.GetNumericAttributeValueFromName(points[i], "Speed")));
            // Under Standard, the three-day-old record is still loaded.
            Assert.Contains(storage.TaskRecordItemHandler.List.ItemListArray, r => r.Name == "old");

            // Free keeps 48 hours of task records.
            storage = Restart(PlanEnum.Free);
            // Reloading the same folder under Free drops "old" and keeps only the recent record.
            Assert.Equal(new[] { "work" }, storage.TaskRecordItemHandler.List.ItemListArray.Select(r => r.Name));
        }

        [Fact]
        public void ReferenceLinesOfEachTypeAreSavedListedAndRemoved()
        {
            var storage = Restart();
            var types = new[] { RefLineItem.RefLineTypeEnum.Straight, RefLineItem.RefLineTypeEnum.Curved, RefLineItem.RefLineTypeEnum.Robot };
            foreach (var type in types)
            {
                // The points (0,0), (30,40) and (60,80) form two 50 m segments, because 30² + 40²
                // = 50²; 36.9 matches atan(30/40) in degrees.
                var refLine = new RefLineItem(CreateModule(new Polyline(), type.ToString(), 0, 0, 30, 40, 60, 80), string.Empty, "session", type + "-props", 3.0f, false)
                {
                    RefLineType = type,
                    RefLineStartIndex = 0,
                    RefLineEndIndex = 2,
                    RefDirection = 36.9f,
                };
                storage.RefLineItemHandler.Add(refLine, true);
            }
            storage.SaveAll();

            storage = Restart();
            var listed = storage.RefLineItemHandler.List.CreateFilteredList().List;
            // Both sides are sorted, since the order in which types are listed isn't asserted.
            Assert.Equal(types.OrderBy(t => t), listed.Select(r => r.RefLineType).OrderBy(t => t));
            Assert.All(listed, r => Assert.True(r.RefLineExists));
            // The length is the sum of the two 50 m segments.
            Assert.All(listed, r => Assert.Equal(100.0, r.Length, 6));
            // Every line has the same points, so listed[0] has its end at index 2, easting 400060,
            // whatever its type.
            Assert.Equal(400060.0, listed[0].RefLineEnd.Value.X, 3);

            storage.RefLineItemHandler.Remove(listed.Single(r => r.RefLineType == RefLineItem.RefLineTypeEnum.Curved).ModuleKey);
            storage = Restart();
            Assert.Equal(new[] { RefLineItem.RefLineTypeEnum.Straight, RefLineItem.RefLineTypeEnum.Robot },
                storage.RefLineItemHandler.List.CreateFilteredList().List.Select(r => r.RefLineType).OrderBy(t => t));
        }

        [Fact]
        public void SettingsAreKeptAcrossRestartsAndMovedToTheCurrentVersion()
        {
            var storage = Restart();
            // The wheel base is changed after Add, and SetModified marks the item so that
            // SaveAllSettings writes 2.6.
            var vehicle = new VehicleSettingsItem(false) { WheelBase = 2.4 };
            storage.VehicleSettingsItemHandler.Add(vehicle);
            storage.ImplementSettingsItemHandler.Add(new ImplementSettingsItem(false));
            vehicle.WheelBase = 2.6;
            vehicle.SetModified();
            storage.SaveAllSettings();

            storage = Restart();
            // Settings are loaded with their own call after Restart.
            storage.LoadAllSettings();
            // Stamps version 300 on the loaded settings; saving and restarting then shows the
            // stamp persisted.
            storage.OnVersionChanged(300);
            storage.SaveAllSettings();
            // Moving the settings to the new version must not add a second implement entry.
            Assert.Single(storage.ImplementSettingsItemHandler.List.CreateFilteredList().List);

            storage = Restart();
            storage.LoadAllSettings();
            var loaded = Assert.Single(storage.VehicleSettingsItemHandler.List.CreateFilteredList().List);
            Assert.Equal(2.6, loaded.WheelBase);
            Assert.Equal(300, loaded.VersionCode);
        }

        [Fact]
        public void SettingsAddedOnOneThreadWhileOthersAreRemovedOnAnotherStayListedByTheirKeys()
        {
            // The handler's list is used directly, without any save, so only its in-memory
            // bookkeeping is tested.
            var list = Restart().VehicleSettingsItemHandler.List;
            var removed = Enumerable.Range(0, 10000).Select(i => new VehicleSettingsItem(false)).ToArray();
            var added = Enumerable.Range(0, 10000).Select(i => new VehicleSettingsItem(false)).ToArray();
            foreach (var item in removed)
                list.Add(item);

            // The barrier releases both tasks together so that adds and removes overlap;
            // LongRunning gives each task its own thread.
            var start = new System.Threading.Barrier(2);
            System.Threading.Tasks.Task.WaitAll(
                System.Threading.Tasks.Task.Factory.StartNew(() => { start.SignalAndWait(); foreach (var item in added) list.Add(item); }, System.Threading.Tasks.TaskCreationOptions.LongRunning),
                System.Threading.Tasks.Task.Factory.StartNew(() => { start.SignalAndWait(); foreach (var item in removed) list.Remove(item, true); }, System.Threading.Tasks.TaskCreationOptions.LongRunning));

            // ItemCount, KeyList and ItemListArray must all agree on exactly the 10000 added items
            // after the interleaving.
            Assert.Equal(added.Length, list.ItemCount);
            Assert.Equal(added.Select(i => i.Key).OrderBy(k => k), list.KeyList.OrderBy(k => k));
            Assert.Equal(added.OrderBy(i => i.Key).ToArray(), list.ItemListArray.OrderBy(i => i.Key).ToArray());
        }
    }
}
