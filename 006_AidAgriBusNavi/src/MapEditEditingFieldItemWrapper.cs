/*
 * Lets a user reshape one field's boundary on a Google map and saves the result to Firestore. It
 * loads the field's stored vertices into MapPoints and into a GeoInfo polygon used for the area,
 * hides the field's own polygon, and draws an editable copy with one marker per vertex. Each
 * insert, removal or move becomes a PointModification that RefrectModification applies and that is
 * kept in a list with a cursor, so UndoModification and RedoModification can walk back and forth
 * through it. CommitEditing replays the applied entries onto the wrapped item and onto the stored
 * points, then batch-writes the geometry and the name. CancelEditing, or the end of a commit,
 * restores the map through PopAnnotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Firebase.Firestore;
using Polygon = Aid.GeoInfo.Polygon;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Wraps another field item while that item is being edited. It is built on the same item's
    /// documents, so MapPoints, Polygon and FieldNameMarker here hold the editing copy, while
    /// EditingItemWrapper keeps the shape shown before editing began.
    /// </summary>
    public class MapEditEditingFieldItemWrapper : MapEditFieldItemWrapper
    {
        /// <summary>
        /// An #AARRGGBB string parsed by Android's Color.ParseColor and used for both the fill and
        /// the stroke of the editing polygon.
        /// </summary>
        private const string DefaultEditingPolygonColor = "#c0609060";
        /// <summary>
        /// AddPoint ignores a tap when the L of the UTM difference between the tapped point and the
        /// last vertex is below this value.
        /// </summary>
        public  const double MinOffsetThresholdOnAddingNewPoint = 0.03;

        /// <summary>
        /// One undoable step. For Insert and Remove, Index is the MapPoints position the point goes
        /// to or comes from. For Move, LastPoint keeps the position at creation so the step can be
        /// undone, and CurrentPoint follows the drag.
        /// </summary>
        public class PointModification
        {
            /// <summary>
            /// The three kinds of change that RefrectModification applies and that
            /// RollbackModification and CommitEditing each handle case by case.
            /// </summary>
            public enum ModificationTypeEnum { Insert, Remove, Move, }

            public ModificationTypeEnum ModificationType { get; }
            public int Index { get; }
            /// <summary>
            /// The object passed in, kept as it is; Insert and Remove put this same instance into
            /// MapPoints.
            /// </summary>
            public LatLng PointInstance { get; }
            public LatLng CurrentPoint { get; }
            public LatLng LastPoint { get; }

            /// <summary>
            /// Set when reflecting an Insert creates a marker, and replaced when undoing a Remove
            /// draws a new one, so the step always points at the marker currently on the map.
            /// </summary>
            public Marker Marker { get; set; }
            /// <summary>
            /// True when the next reflect of an Insert must create the annotation and marker
            /// itself; it is false only when the caller had already drawn them.
            /// </summary>
            public bool NeedToAppendMarker { get; set; }

            public PointModification(ModificationTypeEnum modType, int index, LatLng point, Marker marker = null)
            {
                this.ModificationType = modType;
                this.Index = index;
                this.PointInstance = point;
                // Two separate copies are taken so that UpdateCurrentPoint can change CurrentPoint
                // while LastPoint keeps the starting position that RollbackModification restores
                // for a Move.
                this.CurrentPoint = new LatLng(this.PointInstance.Latitude, this.PointInstance.Longitude);
                this.LastPoint = new LatLng(this.PointInstance.Latitude, this.PointInstance.Longitude);
                this.Marker = marker;
                // A marker passed in means the caller, StartPointAppend or RemoveEditingPoint, has
                // already placed it on the map.
                if (null != this.Marker)
                {
                    this.NeedToAppendMarker = false;
                }
                else
                {
                    this.NeedToAppendMarker = true;
                }
            }

            /// <summary>
            /// Changes the coordinates of the CurrentPoint object in place rather than replacing
            /// it, because the property has no setter.
            /// </summary>
            public void UpdateCurrentPoint(LatLng point)
            {
                this.CurrentPoint.Latitude = point.Latitude;
                this.CurrentPoint.Longitude = point.Longitude;
            }
        }

        private BitmapDescriptor EditingMarkerIcon { get; set; }
        private BitmapDescriptor DefaultMarkerIcon { get; set; }
        private GoogleMap GoogleMap { get; set; }
        public bool IsNew { get; }
        public MapEditFieldItemWrapper EditingItemWrapper { get; }
        /// <summary>
        /// The vertex being appended or moved. In StartPointEdit it is the same object held in
        /// MapPoints, so assigning its Latitude and Longitude also changes that list entry.
        /// </summary>
        private LatLng EditingPoint { get; set; }
        /// <summary>
        /// Index of EditingPoint in MapPoints; it equals MapPoints.Count when the point is appended
        /// at the end.
        /// </summary>
        private int EditingPointIndex { get; set; }
        /// <summary>
        /// The marker being dragged or appended; RemoveEditingPoint also sets it.
        /// </summary>
        public Marker EditingMarker { get; set; }
        /// <summary>
        /// A step that has been started but not yet recorded. The End methods pass it to
        /// AddModification, while CancelPointMoving leaves it unrecorded.
        /// </summary>
        private PointModification CurrentModification { get; set; }
        /// <summary>
        /// Number of entries in PointModificationList that are currently applied: entries below the
        /// cursor are applied, and entries at or above it are undone and can be redone.
        /// </summary>
        private int PointModificationCursor { get; set; }

        /// <summary>
        /// Every vertex marker this wrapper has drawn, so that RemoveAnnotationAndMarker can take
        /// them all off the map.
        /// </summary>
        public List<Marker> MarkerList { get; } = new List<Marker>();
        /// <summary>
        /// Undo history, oldest first; CommitEditing clears it.
        /// </summary>
        private List<PointModification> PointModificationList { get; } = new List<PointModification>();
        /// <summary>
        /// GeoInfo mirror of MapPoints, changed by the same index operations so that CurrentArea
        /// follows the edited shape.
        /// </summary>
        private Polygon FieldShapeForCalcArea { get; } = new Polygon();

        /// <summary>
        /// Example: with three entries and the cursor at 1, undo is allowed and restores entry 0,
        /// and redo is allowed and reapplies entry 1.
        /// </summary>
        public bool MayUndo { get => 0 < this.PointModificationList.Count && 0 < this.PointModificationCursor; }
        public bool MayRedo { get => 0 < this.PointModificationList.Count && this.PointModificationCursor < this.PointModificationList.Count; }
        /// <summary>
        /// Read from the GeoInfo polygon, not from MapPoints.
        /// </summary>
        public double CurrentArea { get => this.FieldShapeForCalcArea.AreaXY; }
        private string EditingPolygonColor { get; set; } = DefaultEditingPolygonColor;

        /// <summary>
        /// The map and the wrapped item's Props must not be null, or ArgumentNullException is
        /// thrown before anything is drawn; loading the vertices is started last.
        /// </summary>
        public MapEditEditingFieldItemWrapper(GoogleMap map, MapEditFieldItemWrapper itemWrapper, bool isNew) : base(itemWrapper.FieldItemDocuments)
        {
            if (null == map) { throw new ArgumentNullException(); }
            if (null == itemWrapper.FieldItemDocuments.Props) { throw new ArgumentNullException(); }

            this.GoogleMap = map;
            this.EditingItemWrapper = itemWrapper;
            this.IsNew = isNew;
            // The hue values passed to DefaultMarker set the marker under edit apart from the
            // other vertex markers; the End and Cancel methods switch it back to
            // DefaultMarkerIcon.
            this.EditingMarkerIcon = BitmapDescriptorFactory.DefaultMarker(270);
            this.DefaultMarkerIcon = BitmapDescriptorFactory.DefaultMarker(120);
            this.PreparePoints();
        }

        /// <summary>
        /// Runs as async void from the constructor and calls PushAnnotation once the points
        /// have loaded; exceptions here are not returned to the caller.
        /// </summary>
        public async void PreparePoints()
        {
            // Both vertex stores are cleared first, so calling this again rebuilds them from the
            // stored points instead of adding to them.
            this.MapPoints.Clear();
            this.FieldShapeForCalcArea.Clear();
            // Updating on the area shape is suspended while vertices are added one by one, and is
            // resumed before PushAnnotation draws.
            this.FieldShapeForCalcArea.SuspendUpdating();

            // MapPoints and the area shape are already cleared here, so a missing id leaves an
            // empty outline; updating on the area shape is resumed before returning.
            if ((this.EditingItemWrapper.FieldItemDocuments.Props == null) || (this.EditingItemWrapper.FieldItemDocuments.Props.Id == null)) { this.FieldShapeForCalcArea.ResumeUpdating(); this.PushAnnotation(); return; }
            // The only await in this method. The constructor returns before it completes, so the
            // polygon and the markers appear later.
            List<GeoPointForFieldItem> geoPoints = await this.EditingItemWrapper.FieldItemDocuments.GeoPoints();
            if (geoPoints != null && 0 < geoPoints.Count)
            {
                int lastI = geoPoints.Count - 1;
                GeoPointForFieldItem first = geoPoints[0];
                for (int i = 0; i < geoPoints.Count; i++)
                {
                    GeoPointForFieldItem point = geoPoints[i];
                    // A stored ring whose last point equals its first is treated as closed, and
                    // the repeat is dropped. For example, five stored points with the fifth equal
                    // to the first give four vertices. With fewer than three points nothing is
                    // dropped.
                    if ((3 <= geoPoints.Count) && (i == lastI)) { if (first == point) { geoPoints.RemoveAt(i); break; } }

                    // Each point goes into both stores at the same index so that the two stay
                    // aligned.
                    this.MapPoints.Add(new LatLng(point.Lat, point.Lon));
                    this.FieldShapeForCalcArea.AddNew(new LatLonPoint(point.Lat, point.Lon, point.Z));
                }
            }

            this.FieldShapeForCalcArea.ResumeUpdating();
            this.PushAnnotation();
        }

        /// <summary>
        /// Applies one step to MapPoints, the area shape and the map; it is used both when a step
        /// is first recorded and on redo.
        /// </summary>
        private void RefrectModification(PointModification modification)
        {
            GeoPoint geoPoint;

            switch (modification.ModificationType)
            {
                case PointModification.ModificationTypeEnum.Insert:
                    {
                        this.MapPoints.Insert(modification.Index, modification.PointInstance);
                        geoPoint = new GeoPoint(modification.PointInstance.Latitude, modification.PointInstance.Longitude, 0);
                        this.FieldShapeForCalcArea.Insert(modification.Index, geoPoint);
                        // On the first reflect of a step from StartPointAppend, the preview
                        // polygon and marker already exist, so only the flag is set; after that, a
                        // redo following an undo redraws them.
                        if (modification.NeedToAppendMarker)
                        {
                            // Draws the outline and a default-icon marker, and stores the marker
                            // in the step so that a later rollback can remove it.
                            this.AddPointToAnnotation(modification.PointInstance, modification.Index);
                            Marker insertingMarker = this.GoogleMap.AddMarker(new MarkerOptions().SetPosition(modification.PointInstance).SetIcon(this.DefaultMarkerIcon));
                            this.MarkerList.Add(insertingMarker);
                            modification.Marker = insertingMarker;
                        }
                        else
                        {
                            modification.NeedToAppendMarker = true;
                        }
                        break;
                    }
                case PointModification.ModificationTypeEnum.Remove:
                    {
                        // MapPoints is changed first so that RefreshAnnotation redraws the outline
                        // without the point; then the step's marker is taken out of the list and
                        // off the map.
                        this.MapPoints.RemoveAt(modification.Index);
                        this.FieldShapeForCalcArea.RemoveAt(modification.Index);
                        this.RefreshAnnotation();
                        this.MarkerList.Remove(modification.Marker);
                        modification.Marker.Remove();
                        break;
                    }
                case PointModification.ModificationTypeEnum.Move:
                    {
                        // Writes CurrentPoint into the existing MapPoints entry, and gives the
                        // GeoPoint at the same index in the area shape a new LatLonPoint.
                        this.MapPoints[modification.Index].Longitude = modification.CurrentPoint.Longitude;
                        this.MapPoints[modification.Index].Latitude = modification.CurrentPoint.Latitude;
                        geoPoint = this.FieldShapeForCalcArea[modification.Index];
                        geoPoint.LatLonPoint = new LatLonPoint(modification.PointInstance.Latitude, modification.PointInstance.Longitude, 0);
                        this.UpdateMapView();
                        break;
                    }
            }
        }

        /// <summary>
        /// Reverses RefrectModification and is called by UndoModification: an Insert is taken out,
        /// a Remove is put back at its index, and a Move returns to LastPoint.
        /// </summary>
        private void RollbackModification(PointModification modification)
        {
            GeoPoint geoPoint;

            switch (modification.ModificationType)
            {
                case PointModification.ModificationTypeEnum.Insert:
                    {
                        this.MapPoints.RemoveAt(modification.Index);
                        this.FieldShapeForCalcArea.RemoveAt(modification.Index);
                        this.RefreshAnnotation();
                        this.MarkerList.Remove(modification.Marker);
                        modification.Marker.Remove();
                        break;
                    }
                case PointModification.ModificationTypeEnum.Remove:
                    {
                        this.MapPoints.Insert(modification.Index, modification.PointInstance);
                        geoPoint = new GeoPoint(modification.PointInstance.Latitude, modification.PointInstance.Longitude, 0);
                        this.FieldShapeForCalcArea.Insert(modification.Index, geoPoint);
                        this.AddPointToAnnotation(modification.PointInstance, modification.Index);
                        // A new marker replaces the one removed when the step was applied, and it
                        // is saved in the step so that a redo removes this one.
                        Marker insertingMaker = this.GoogleMap.AddMarker(new MarkerOptions().SetPosition(modification.PointInstance).SetIcon(this.DefaultMarkerIcon));
                        this.MarkerList.Add(insertingMaker);
                        modification.Marker = insertingMaker;
                        break;
                    }
                case PointModification.ModificationTypeEnum.Move:
                    {
                        this.MapPoints[modification.Index].Longitude = modification.LastPoint.Longitude;
                        this.MapPoints[modification.Index].Latitude = modification.LastPoint.Latitude;
                        geoPoint = this.FieldShapeForCalcArea[modification.Index];
                        geoPoint.LatLonPoint = new LatLonPoint(modification.LastPoint.Latitude, modification.LastPoint.Longitude, 0);
                        this.UpdateMapView();
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs fire-and-forget, like PreparePoints. Only the entries below the cursor are
        /// replayed, in recorded order, so undone steps are dropped. The order matters because each
        /// Index refers to the list as the step before left it.
        /// </summary>
        public async void CommitEditing(FirestoreService firestoreService, string fieldName)
        {
            // One batch holds both document updates, so the geometry and the name are written by a
            // single commit.
            WriteBatch batch = FirebaseFirestore.Instance.Batch();
            bool needToBatchCommit = false;
            if (0 < this.PointModificationList.Count)
            {
                // The stored points are read again and the edits are replayed onto them and onto
                // EditingItemWrapper.MapPoints side by side, because MapPoints here already holds
                // the edited shape.
                List<GeoPointForFieldItem> geoPoints = await this.FieldItemDocuments.GeoPoints();
                for (int i = 0; i < this.PointModificationCursor; i++)
                {
                    PointModification modification = this.PointModificationList[i];

                    switch (modification.ModificationType)
                    {
                        case PointModification.ModificationTypeEnum.Insert:
                            {
                                this.EditingItemWrapper.MapPoints.Insert(modification.Index, modification.PointInstance);
                                GeoPointForFieldItem newGeopoint = new GeoPointForFieldItem(modification.PointInstance.Latitude, modification.PointInstance.Longitude, 0);
                                geoPoints.Insert(modification.Index, newGeopoint);
                                break;
                            }
                        case PointModification.ModificationTypeEnum.Remove:
                            {
                                this.EditingItemWrapper.MapPoints.RemoveAt(modification.Index);
                                geoPoints.RemoveAt(modification.Index);
                                break;
                            }
                        case PointModification.ModificationTypeEnum.Move:
                            {
                                this.EditingItemWrapper.MapPoints[modification.Index].Latitude = modification.CurrentPoint.Latitude;
                                this.EditingItemWrapper.MapPoints[modification.Index].Longitude = modification.CurrentPoint.Longitude;
                                GeoPointForFieldItem geoPoint = new GeoPointForFieldItem(modification.PointInstance.Latitude, modification.PointInstance.Longitude, 0);
                                geoPoints[modification.Index] = geoPoint;
                                break;
                            }
                    }
                }

                // The history is cleared once it has been replayed, and the wrapped item then
                // takes these documents through SetFieldItem.
                this.PointModificationList.Clear();
                this.EditingItemWrapper.SetFieldItem(this.FieldItemDocuments);

                // Geometry is stored in the Geo document with id v1, as a single blob under
                // geo_points built from the replayed list, with each point's Z kept.
                DocumentReference docRef = this.FieldItemDocuments.Geo.GetDocumentReference("v1");
                byte[] geoBlob = AgriBusNaviFirestoreUtility.GetFieldItemsGeometriesBlob(geoPoints.Select(point => new GeoInfo.GeoPoint(point.Lat, point.Lon, point.Z)).ToList());
                Dictionary<string, Java.Lang.Object> geoData = new Dictionary<string, Java.Lang.Object>()
                {
                    ["geo_points"] = Blob.FromBytes(geoBlob),
                    ["updated_at"] = FirestoreUtility.GetJavaDate(DateTime.Now),
                };

                batch.Update(docRef, geoData);
                needToBatchCommit = true;
            }

            // Props are written when the name has changed or when geometry was written, so
            // updated_at in Props moves with any change to the geometry.
            if ((FieldItemDocuments.Props.Name != fieldName) || needToBatchCommit)
            {
                DocumentReference docRef = this.FieldItemDocuments.Props.GetDocumentReference("v1");
                Dictionary<string, Java.Lang.Object> propertyData = new Dictionary<string, Java.Lang.Object>
                {
                    ["name"] = fieldName,
                    ["updated_at"] = FirestoreUtility.GetJavaDate(DateTime.Now)
                };
                batch.Update(docRef, propertyData);
                needToBatchCommit = true;
            }

            if (needToBatchCommit)
            {
                // After the batch commits, the field's documents are loaded again and matched by
                // Props Id. Only a match with both Props and Geo is taken in, followed by a redraw
                // of the wrapped item and removal of the editing drawings; otherwise the drawings
                // stay on the map.
                await firestoreService.BatchCommit(batch);
                firestoreService.LoadFieldItemDocumentsByProps(
                    new List<FieldItemPropsDocument>() { FieldItemDocuments.Props },
                    fieldItemDocuments =>
                    {
                        FirestoreService.FieldItemDocuments newDocuments =
                            fieldItemDocuments.Where(documents => documents.Props.Id == FieldItemDocuments.Props.Id)
                                              .FirstOrDefault();
                        if ((null != newDocuments.Props) && (null != newDocuments.Geo))
                        {
                            this.SetFieldItem(newDocuments);
                            this.EditingItemWrapper.RedrawAnnotation(this.GoogleMap);
                            this.PopAnnotation();
                        }
                    });
            }
            else
            {
                // Nothing is written, so the editing drawings are simply removed.
                this.PopAnnotation();
            }
        }

        /// <summary>
        /// Leaves the stored documents and EditingItemWrapper's points untouched; only the drawings
        /// change back.
        /// </summary>
        public void CancelEditing()
        {
            this.PopAnnotation();
        }

        /// <summary>
        /// Hides the wrapped item's polygon, then draws the editing polygon and one default-icon
        /// marker per vertex. With no vertices Polygon is null, so UpdateMapView draws nothing
        /// afterward.
        /// </summary>
        public void PushAnnotation()
        {
            if (this.EditingItemWrapper.Polygon != null)
            {
                this.EditingItemWrapper.Polygon.Visible = false;
            }

            if (0 < this.MapPoints.Count)
            {
                LatLng[] segmentPoints = this.MapPoints.ToArray();
                this.Polygon = this.GoogleMap.AddPolygon(new PolygonOptions().Add(segmentPoints).InvokeFillColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeWidth(3.0f));

                foreach (var item in segmentPoints)
                {
                    Marker mk = this.GoogleMap.AddMarker(new MarkerOptions().SetPosition(item).SetIcon(this.DefaultMarkerIcon));
                    this.MarkerList.Add(mk);
                }
            }
            else
            {
                this.Polygon = null;
            }
            this.UpdateMapView();
        }

        /// <summary>
        /// Reverses PushAnnotation: the wrapped polygon is shown again and every editing drawing is
        /// removed.
        /// </summary>
        public void PopAnnotation()
        {
            if (this.EditingItemWrapper.Polygon != null)
            {
                this.EditingItemWrapper.Polygon.Visible = true;
            }

            this.RemoveAnnotationAndMarker();
            this.UpdateMapView();
        }

        /// <summary>
        /// Records a new step. Any undone steps past the cursor are discarded first; for example,
        /// four entries with the cursor at 2 lose entries 2 and 3. The step is then appended and
        /// applied, and the cursor becomes 3.
        /// </summary>
        private void AddModification(PointModification modification)
        {
            //[FieldEdit Undo/Redo 動作 2]
            // Undo した直後は、Redo する可能性があるため、それまでの
            // PointModificationList 情報が削られて、Undo した直後で
            // MapEdit が行われたら、本メソッドが呼ばれる。
            // 一方で、上記でRedo をして、PointModificationCursor を
            // 更新した後、AddModification() が呼ばれないケースがある
            // ようなので、その対応。
            if (this.MayRedo)
            {
                this.PointModificationList.RemoveRange(this.PointModificationCursor, this.PointModificationList.Count - this.PointModificationCursor);
            }
            this.PointModificationList.Add(modification);

            // The step is applied only after it is in the list, and the cursor is raised afterward
            // so that it again equals the count.
            this.RefrectModification(modification);
            this.PointModificationCursor++;
        }

        /// <summary>
        /// Rolls back the entry just below the cursor and then lowers the cursor, so repeated calls
        /// walk backward through the list; it does nothing when MayUndo is false.
        /// </summary>
        public void UndoModification()
        {
            if (!this.MayUndo) { return; }

            this.RollbackModification(this.PointModificationList[this.PointModificationCursor - 1]);
            this.PointModificationCursor--;
            this.UpdateMapView();
        }

        /// <summary>
        /// Reapplies the entry at the cursor and raises the cursor; it does nothing when no step is
        /// undone.
        /// </summary>
        public void RedoModification()
        {
            if (!this.MayRedo) { return; }

            this.RefrectModification(this.PointModificationList[this.PointModificationCursor]);
            this.PointModificationCursor++;
            this.UpdateMapView();
        }

        /// <summary>
        /// Adds a tapped point at the end of the outline as a recorded Insert with no preset
        /// marker, so RefrectModification draws its marker.
        /// </summary>
        public void AddPoint(LatLng point)
        {
            GeoPoint newGeoPoint = new GeoPoint(point.Latitude, point.Longitude, 0d);
            if (0 < this.MapPoints.Count)
            {
                // 追加しようとしている地点と最も近い既存頂点を確認し、指定距離以内であれば何もしない
                LatLng pMost = this.MapPoints[this.MapPoints.Count - 1];
                GeoPoint oldGeoPoint = new GeoPoint(pMost.Latitude, pMost.Longitude, 0d);
                // The comparison uses the last vertex in MapPoints; with no vertices the point is
                // always accepted.
                if ((newGeoPoint.UtmPoint - oldGeoPoint.UtmPoint).L < MinOffsetThresholdOnAddingNewPoint)
                {
                    return; //発見的に直近の点を基準とする。
                }
            }

            this.EditingPoint = point;
            this.EditingPointIndex = this.MapPoints.Count;
            this.AddModification(new PointModification(PointModification.ModificationTypeEnum.Insert, this.EditingPointIndex, this.EditingPoint));
            this.UpdateMapView();
        }

        /// <summary>
        /// Starts a drag of an existing vertex. The vertex is found by equality with the marker's
        /// position, so the marker must sit exactly on a MapPoints entry; otherwise FindIndex
        /// returns -1 and the indexer throws. The Move step is prepared here but not recorded.
        /// </summary>
        public void StartPointEdit(Marker marker)
        {
            this.EditingMarker = marker;
            this.EditingPointIndex = this.MapPoints.FindIndex(x => x.Equals(this.EditingMarker.Position));
            this.EditingPoint = this.MapPoints[this.EditingPointIndex];
            this.EditingMarker.SetIcon(this.EditingMarkerIcon);
            this.CurrentModification = new PointModification(PointModification.ModificationTypeEnum.Move, this.EditingPointIndex, this.EditingPoint);
            this.UpdateMapView();
        }

        /// <summary>
        /// Starts placing a new vertex. Unless it is appended at the end, the insert index comes
        /// from the GeoInfo shape projected around its RefPoint in UTM with an identity matrix, and
        /// GetInsertingPointIndex picks where the point fits. An empty shape gives index 0.
        /// </summary>
        public void StartPointAppend(LatLng point, bool appendToLastPoint = false)
        {
            this.EditingPoint = point;
            if (appendToLastPoint)
            {
                this.EditingPointIndex = this.MapPoints.Count;
            }
            else
            {
                if (0 < this.FieldShapeForCalcArea.Count)
                {
                    VectorizedPolygon vShape = new VectorizedPolygon(this.FieldShapeForCalcArea, this.FieldShapeForCalcArea.RefPoint.UtmPoint, Geometry.Matrix3.Identity);
                    GeoPoint geoPoint = new GeoPoint(point.Latitude, point.Longitude, 0d);
                    Geometry.Vector3 v = vShape.GetVectoredPointOf(geoPoint.UtmPoint);
                    this.EditingPointIndex = vShape.GetInsertingPointIndex(v);
                }
                else
                {
                    this.EditingPointIndex = 0;
                }
            }
            // A preview outline and an editing-icon marker are drawn now, and the marker is handed
            // to the step so that reflecting it later does not draw a second one.
            this.AddPointToAnnotation(this.EditingPoint, this.EditingPointIndex);
            this.EditingMarker = this.GoogleMap.AddMarker(new MarkerOptions().SetPosition(this.EditingPoint).SetIcon(this.EditingMarkerIcon));
            this.MarkerList.Add(this.EditingMarker);
            this.CurrentModification = new PointModification(PointModification.ModificationTypeEnum.Insert, this.EditingPointIndex, this.EditingPoint, this.EditingMarker);
            this.UpdateMapView();
        }

        /// <summary>
        /// Moves the vertex under edit to the camera target, so the user can edit by panning the
        /// map instead of dragging.
        /// </summary>
        public void MoveEditingPointToCenter()
        {
            LatLng point = this.GoogleMap.CameraPosition.Target;
            this.EditingPoint.Latitude = point.Latitude;
            this.EditingPoint.Longitude = point.Longitude;
            this.EditingMarker.Position = this.EditingPoint;
            this.CurrentModification.UpdateCurrentPoint(point);
            // The move is shown and its area counted at once; it is recorded once, when it ends.
            this.RefrectModification(this.CurrentModification);
            this.UpdateMapView();
        }

        /// <summary>
        /// Follows a drag by updating the point, its marker and the pending step; the area shape is
        /// not updated until an End method records the step through AddModification.
        /// </summary>
        public void MoveEditingPointTo(LatLng point)
        {
            this.EditingPoint.Latitude = point.Latitude;
            this.EditingPoint.Longitude = point.Longitude;
            this.EditingMarker.Position = this.EditingPoint;
            this.CurrentModification.UpdateCurrentPoint(point);
            this.UpdateMapView();
        }

        /// <summary>
        /// Finishes an append started by StartPointAppend: the final position is written to the
        /// point and to the step, the step is recorded and applied, and the marker gets the default
        /// icon back.
        /// </summary>
        public void EndPointAppend(LatLng point)
        {
            this.EditingPoint.Latitude = point.Latitude;
            this.EditingPoint.Longitude = point.Longitude;
            this.CurrentModification.UpdateCurrentPoint(point);
            this.AddModification(this.CurrentModification);
            this.EditingMarker.SetIcon(this.DefaultMarkerIcon);
            this.UpdateMapView();
        }

        /// <summary>
        /// Ends a move by recording it with the given position as its result; the editing marker is
        /// taken off and a new default-icon marker is placed at that position instead.
        /// </summary>
        public void EndPointMovindRollBack(LatLng rollback)
        {
            this.CurrentModification.UpdateCurrentPoint(rollback);
            this.AddModification(this.CurrentModification);
            this.EditingMarker.Remove();
            this.MarkerList.Remove(this.EditingMarker);
            Marker removingMarker = this.GoogleMap.AddMarker(new MarkerOptions().SetPosition(rollback).SetIcon(this.DefaultMarkerIcon));
            this.MarkerList.Add(removingMarker);
            this.UpdateMapView();
        }

        /// <summary>
        /// Records the move at the editing marker's current position, leaving EditingPoint as it
        /// was last set.
        /// </summary>
        public void EndPointMovingFixed()
        {
            this.CurrentModification.UpdateCurrentPoint(this.EditingMarker.Position);
            this.AddModification(this.CurrentModification);
            this.EditingMarker.SetIcon(this.DefaultMarkerIcon);
            this.UpdateMapView();
        }

        /// <summary>
        /// Works like EndPointMovingFixed, but the final position is passed in and is also written
        /// into EditingPoint.
        /// </summary>
        public void EndPointMoving(LatLng point)
        {
            this.EditingPoint.Latitude = point.Latitude;
            this.EditingPoint.Longitude = point.Longitude;
            this.CurrentModification.UpdateCurrentPoint(point);
            this.AddModification(this.CurrentModification);
            this.EditingMarker.SetIcon(this.DefaultMarkerIcon);
            this.UpdateMapView();
        }

        /// <summary>
        /// Only the icon is reset. The pending step stays unrecorded in CurrentModification, and
        /// coordinates already written to EditingPoint are not restored here.
        /// </summary>
        public void CancelPointMoving()
        {
            this.EditingMarker.SetIcon(this.DefaultMarkerIcon);
            this.UpdateMapView();
        }

        /// <summary>
        /// Records removal of the vertex under the given marker. The marker goes with the step, so
        /// applying the step removes the marker and undoing it draws a new one.
        /// </summary>
        public void RemoveEditingPoint(Marker marker)
        {
            this.EditingMarker = marker;
            this.EditingPointIndex = this.MapPoints.FindIndex(x => x.Equals(this.EditingMarker.Position));
            this.EditingPoint = this.MapPoints[this.EditingPointIndex];
            this.EditingMarker.SetIcon(this.DefaultMarkerIcon);
            this.AddModification(new PointModification(PointModification.ModificationTypeEnum.Remove, this.EditingPointIndex, this.EditingPoint, this.EditingMarker));
            this.UpdateMapView();
        }

        /// <summary>
        /// Draws a preview outline from a copy of MapPoints with the point inserted at the index,
        /// leaving MapPoints unchanged. One point draws nothing, two draw an outline-only polygon
        /// in default colors, and three or more draw a filled polygon.
        /// </summary>
        private void AddPointToAnnotation(LatLng point, int index)
        {
            List<LatLng> list = new List<LatLng>(this.MapPoints);
            list.Insert(index, point);
            LatLng[] segmentPoints = list.ToArray();
            if (1 < list.Count)
            {
                if (2 == list.Count)
                {
                    this.Polygon = this.GoogleMap.AddPolygon(new PolygonOptions().Add(segmentPoints).InvokeStrokeWidth(3.0f));
                }
                else
                {
                    this.Polygon?.Remove();
                    this.Polygon = this.GoogleMap.AddPolygon(new PolygonOptions().Add(segmentPoints).InvokeFillColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeWidth(3.0f));
                }
            }
        }

        /// <summary>
        /// Removes the editing polygon, the field-name marker and every vertex marker.
        /// </summary>
        public void RemoveAnnotationAndMarker()
        {
            try
            {
                if (this.Polygon != null)
                {
                    this.Polygon.Remove();
                    this.Polygon = null;
                }
                if (this.FieldNameMarker != null)
                {
                    this.FieldNameMarker.Remove();
                    this.FieldNameMarker = null;
                }

                foreach (Marker item in this.MarkerList)
                {
                    item.Remove();
                }
                this.MarkerList.Clear();
            }
            catch (Exception ex)
            {
                // An exception is reported through App Center Crashes and not rethrown, and the
                // removals after the one that failed are skipped.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the editing polygon from MapPoints after a vertex is taken out: fewer than two
        /// points leave no polygon, two give an outline, and three or more give a filled shape.
        /// </summary>
        private void RefreshAnnotation()
        {
            this.Polygon?.Remove();

            LatLng[] segmentPoints = this.MapPoints.ToArray();
            if (this.MapPoints.Count < 2)
            {
                this.Polygon = null;
            }
            else if (this.MapPoints.Count < 3)
            {
                this.Polygon = this.GoogleMap.AddPolygon(new PolygonOptions().Add(segmentPoints).InvokeStrokeWidth(3.0f));
            }
            else
            {
                this.Polygon = this.GoogleMap.AddPolygon(new PolygonOptions().Add(segmentPoints).InvokeFillColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeWidth(3.0f));
            }
        }

        //リストの更新(フィールド更新後、RemoveAnnotationAndMarkerのあと実施)
        public void UpdateMapView()
        {
            // Redraws the editing polygon from MapPoints, always in the filled style, but only
            // when a polygon already exists; when Polygon is null, nothing is drawn.
            if ((null != this.Polygon) && (null != this.Polygon))
            {
                LatLng[] latLng = MapPoints.ToArray();
                this.Polygon.Remove();
                this.Polygon = GoogleMap.AddPolygon(new PolygonOptions().Add(latLng).InvokeFillColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeColor(Android.Graphics.Color.ParseColor(this.EditingPolygonColor)).InvokeStrokeWidth(3.0f));
            }
        }
    }
}
