/*
 * Keeps two map image buffers and alternates between them. Update copies the current reference
 * point and scale into the back buffer, paints it, raises BackBufferPainted, swaps the front and
 * back roles, then raises BufferFlipped with the newly shown buffer. Painting clears the bitmap to
 * BaseColor and draws the mesh and field images through PaintMesh. It then paints every registered
 * item, and after them every overlay item, filling and outlining each module with the painter that
 * matches its shape type. Items and overlay items live in list and dictionary pairs keyed by
 * module key, each pair guarded by its own lock that painting also takes.
 * BufferResettingSyncObject serialises painting, bitmap resizing and disposal, while
 * BufferFlippingSyncObject guards the front and back references.
 */
using System;
using System.Collections.Generic;

using Aid.Geometry;
using Aid.ModularComponent;
using Aid.Utility;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using AidGeoInfoView.FieldImage;

using SysColor = System.Drawing.Color;
using SysPointF = System.Drawing.PointF;
using SysSize = System.Drawing.Size;
using SysSizeF = System.Drawing.SizeF;

namespace Aid.GeoInfo.View
{
	/// <summary>
	/// 作業ロボットから位置情報とナビ地図情報を取得し、
	/// 地図画像データバッファの描画管理クラスです。
	/// </summary>
	public class ModuleMapViewBufferController : IDisposable
	{
		#region Members

		/// <summary>
		/// バッファ数です。
		/// </summary>
		public const int NumOfBuffers = 2;

		/// <summary>
		/// 描画タイルの長辺の標準の大きさです。単位 [m] です。
		/// </summary>
		public const int DefaultPaintTileSize = 4;

		/// <summary>
		/// Set at the end of Dispose(bool) whether disposing is true or false, and read only
		/// through IsDisposed.
		/// </summary>
		private bool _IsDisposed = false;

		private int _PaintTileSize;

		/// <summary>
		/// 表示バッファを示します。
		/// </summary>
		private volatile ModuleMapViewBuffer _FrontBuffer = null;

		/// <summary>
		/// 描画バッファを示します。
		/// </summary>
		private volatile ModuleMapViewBuffer _BackBuffer = null;

		private Dictionary<GeoInfoModule, ModuleMapViewItem> _ItemDictionary = new Dictionary<GeoInfoModule, ModuleMapViewItem>();

		#endregion

		#region Constructors

		/// <summary>
		/// Sets the tile size first because the loop copies PaintTileSize into each buffer's own
		/// view parameters; later assignments to PaintTileSize are not copied to the buffers.
		/// </summary>
		public ModuleMapViewBufferController()
		{
			PaintTileSize = DefaultPaintTileSize;
			ViewParameter = new ViewParameter();

			// The array slots are filled here, so Update and FlipBuffer can index them without
			// null checks.
			for (int i = 0; i < NumOfBuffers; i++)
			{
				this._ModuleMapViewBuffers[i] = new ModuleMapViewBuffer();
				this._ModuleMapViewBuffers[i].ViewParameter.PaintTileSize = this.PaintTileSize;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// このNavigatorMapBufferControllerが破棄された
		///  状態ならばtrueを取得します。
		/// </summary>
		public bool IsDisposed { get { return this._IsDisposed; } }

		/// <summary>
		/// ビットマップサイズを取得または設定します。
		/// </summary>
		/// <remarks>
		/// 幅または高さが整数値を持たない場合は
		/// ResetBitmapSize(int width, int height)メソッドを用いてください。
		/// </remarks>
		/// <seealso cref="ResetBitmapSize(int, int)"/>
		public SysSizeF BitmapSize { get; set; }

		/// <summary>
		/// バッファ入れ替え（Flip）用排他オブジェクトです。
		/// </summary>
		public object BufferFlippingSyncObject { get { return this._BufferFlippingSyncObject; } }
		/// <summary>
		/// Taken when FlipBuffer reassigns the front and back references and when RenderingArea
		/// reads the front buffer, so that read does not overlap the reassignment.
		/// </summary>
		private object _BufferFlippingSyncObject = new object();

		/// <summary>
		/// バッファリセット用排他オブジェクトです。
		/// </summary>
		public object BufferResettingSyncObject { get { return this._BufferResettingSyncObject; } }
		/// <summary>
		/// Held for the whole paint-and-flip in Update, for bitmap resizing in ResetBitmapSize and
		/// for buffer disposal, so a buffer is not resized or disposed while it is being painted.
		/// </summary>
		private object _BufferResettingSyncObject = new object();

		/// <summary>
		/// バッファです。
		/// </summary>
		public ModuleMapViewBuffer[] ModuleMapViewBuffers { get { return this._ModuleMapViewBuffers; } }
		/// <summary>
		/// Fixed-length array of NumOfBuffers buffers; FrontBufferIndex and BackBufferIndex select
		/// which element plays which role.
		/// </summary>
		private ModuleMapViewBuffer[] _ModuleMapViewBuffers = new ModuleMapViewBuffer[NumOfBuffers];

		/// <summary>
		/// ディスプレイ表示用バッファのインデックスを取得します。
		/// </summary>
		public int FrontBufferIndex { get { return this._FrontBufferIndex; } }
		/// <summary>
		/// Starts at 0 with the back index at 1; FlipBuffer advances both modulo NumOfBuffers, so
		/// with two buffers they swap on each flip and never select the same buffer.
		/// </summary>
		private volatile int _FrontBufferIndex = 0;

		/// <summary>
		/// 描画バッファ用バッファのインデックスを取得します。
		/// </summary>
		public int BackBufferIndex { get { return this._BackBufferIndex; } }
		private volatile int _BackBufferIndex = 1;

		/// <summary>
		/// ディスプレイ表示用バッファを取得します。
		/// </summary>
		public ModuleMapViewBuffer FrontBuffer { get { return this._FrontBuffer; } }

		/// <summary>
		/// 描画バッファ用バッファを取得します。
		/// </summary>
		public ModuleMapViewBuffer BackBuffer { get { return this._BackBuffer; } }

		/// <summary>
		/// 属性情報を着色して形状を描画するかどうかを
		/// 示す値を取得または設定します。
		/// </summary>
		public bool FillAttribute { get; set; } = false;

		/// <summary>
		/// 属性情報を描画するかどうかを示す値を
		/// 取得または設定します。
		/// </summary>
		public bool DrawAttribute { get; set; } = false;

		/// <summary>
		/// 描画対象の数値属性情報を取得または設定します。
		/// nullが設定されていれば、属性情報は描画しません。
		/// </summary>
		public NumericAttributeInfo NumericAttributeInfo { get; set; } = null;

		/// <summary>
		/// 属性描画の色情報を取得または設定します。
		/// nullが設定されていれば、属性情報は描画しません。
		/// </summary>
		public NumericAttributeColorInfo NumericAttributeColorInfo { get; set; } = null;

		/// <summary>
		/// 属性描画での補完補間メソッドを実装したオブジェクトを取得または設定します。
		/// </summary>
		public IInterpolator Interpolator { get; set; } = null;


		/// <summary>
		/// 描画変換に関するパラメータを取得します。
		/// </summary>
		public ViewParameter ViewParameter { get; private set; }

		/// <summary>
		/// 描画可能区間（画像データバッファの表示区域）を取得します。
		/// </summary>
		public Polygon RenderingArea
		{
			// Returns null until the first Update has bound the front buffer. Otherwise it
			// recomputes the front buffer's rendering area under the flip lock, so the result
			// belongs to the buffer on display rather than to the controller's own ViewParameter.
			get
			{
				lock (this._BufferFlippingSyncObject)
				{
					if (this._FrontBuffer == null) return null;

					this._FrontBuffer.ViewParameter.UpdateRenderingArea();
					return this._FrontBuffer.ViewParameter.RenderingArea;
				}
			}
		}

		/// <summary>
		/// モジュールを塗り分ける各タイルのサイズ（長辺の長さ）を
		/// [m] 単位で取得または指定します。1mから40mまで指定できます。
		/// </summary>
		public int PaintTileSize
		{
			get { return this._PaintTileSize; }
			// Every assignment goes through Calc.TrimValue with the ViewParameter minimum and
			// maximum tile sizes before it is stored.
			set { this._PaintTileSize = Calc.TrimValue(value, ViewParameter.MinPaintTileSize, ViewParameter.MaxPaintTileSize); }
		}

		/// <summary>
		/// GISモジュール背景の色を取得または設定します。
		/// </summary>
		public SysColor BaseColor { get; set; } = SysColor.Khaki;

		/// <summary>
		/// ポリゴンを描画機能を提供するオブジェクトを取得します。
		/// </summary>
		public PolygonPainter PolygonPainter { get; private set; } = new PolygonPainter();

		/// <summary>
		/// ポリラインを描画機能を提供するオブジェクトを取得します。
		/// </summary>
		public PolylinePainter PolylinePainter { get; private set; } = new PolylinePainter();

		/// <summary>
		/// グリッドポイントを描画機能を提供するオブジェクトを取得します。
		/// </summary>
		public PointsPainter PointsPainter { get; private set; } = new PointsPainter();

		/// <summary>
		/// 軌跡ポイントを描画機能を提供するオブジェクトを取得します。
		/// </summary>
		public TrackPointsPainter TrackPointsPainter { get; private set; } = new TrackPointsPainter();

		/// <summary>
		/// Called first in PaintMap, so the mesh and field images end up beneath every module.
		/// </summary>
		private PaintMesh _PaintMesh = new PaintMesh();

		/// <summary>
		/// Add, clear, removal and painting of items take this lock.
		/// </summary>
		private object ItemRemoveSyncRoot { get; } = new object();
		/// <summary>
		/// The list keeps insertion order, which is the paint order; ItemDictionary holds the same
		/// items by module key to reject duplicates and find items to remove, so both change
		/// together under ItemRemoveSyncRoot.
		/// </summary>
		private List<ModuleMapViewItem> ItemList { get; set; } = new List<ModuleMapViewItem>();
		private Dictionary<string, ModuleMapViewItem> ItemDictionary { get; set; } = new Dictionary<string, ModuleMapViewItem>();

		private object OverlayItemRemoveSyncRoot { get; } = new object();
		/// <summary>
		/// Overlay items have their own list, dictionary and lock; PaintMap paints them after all
		/// regular items, so they appear on top.
		/// </summary>
		private List<ModuleMapViewItem> OverlayItemList { get; set; } = new List<ModuleMapViewItem>();
		private Dictionary<string, ModuleMapViewItem> OverlayItemDictionary { get; set; } = new Dictionary<string, ModuleMapViewItem>();


		/// <summary>
		/// Compared by reference in PaintModule; the matching module gets a different outline
		/// colour, and null selects none.
		/// </summary>
		public GeoInfoModule SelectedGeoInfoModule { get; set; } = null;



		#endregion

		#region Public Methods

		/// <summary>
		/// ナビ地図アイテムを追加します。
		/// </summary>
		/// <param name="module">追加するモジュール</param>
		public void AddToItemsIfNotExists(GeoInfoModule module)
		{
			if (module == null) throw new ArgumentNullException(nameof(module));

			// Wraps the module in a new item; if an item with the same module key already exists,
			// the new wrapper is dropped.
			this.AddToItemsIfNotExists(new ModuleMapViewItem(module));
		}

		/// <summary>
		/// ナビ地図アイテムを追加します。
		/// </summary>
		/// <param name="item">追加するナビ地図アイテム</param>
		public void AddToItemsIfNotExists(ModuleMapViewItem item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));

			lock (this.ItemRemoveSyncRoot)
			{
				// Duplicates are detected by module key, not by item instance, so a second item
				// for the same key is ignored rather than replacing the first.
				if (!this.ItemDictionary.ContainsKey(item.Module.Key))
				{
					this.ItemList.Add(item);
					this.ItemDictionary.Add(item.Module.Key, item);
				}
			}
		}

		/// <summary>
		/// KEYを指定してナビ地図アイテムを削除します。
		/// </summary>
		/// <param name="key">削除するアイテムのKEY</param>
		public void RemoveFromItemsByKey(string key)
		{
			// Removing a key that is not present does nothing.
			if (this.ItemDictionary.ContainsKey(key))
			{
				lock (this.ItemRemoveSyncRoot)
				{
					ModuleMapViewItem item = this.ItemDictionary[key];
					this.ItemList.Remove(item);
					this.ItemDictionary.Remove(key);
				}
			}
		}

		/// <summary>
		/// ナビ地図アイテムをクリアします。
		/// </summary>
		public void ClearItems()
		{
			lock (this.ItemRemoveSyncRoot)
			{
				// Both collections are cleared under the same lock so they stay in step.
				this.ItemList.Clear();
				this.ItemDictionary.Clear();
			}
		}

		/// <summary>
		/// オーバレイアイテムを追加します。
		/// </summary>
		/// <param name="module">追加するモジュール</param>
		public void AddToOverlayItemsIfNotExists(GeoInfoModule module)
		{
			if (module == null) throw new ArgumentNullException(nameof(module));

			this.AddToOverlayItemsIfNotExists(new ModuleMapViewItem(module));
		}

		/// <summary>
		/// オーバレイアイテムを追加します。
		/// </summary>
		/// <param name="item">追加するオーバレイアイテム</param>
		public void AddToOverlayItemsIfNotExists(ModuleMapViewItem item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));

			lock (this.OverlayItemRemoveSyncRoot)
			{
				// Checked against the overlay dictionary only, so the same module can be both a
				// regular item and an overlay item.
				if (!this.OverlayItemDictionary.ContainsKey(item.Module.Key))
				{
					this.OverlayItemList.Add(item);
					this.OverlayItemDictionary.Add(item.Module.Key, item);
				}
			}
		}

		/// <summary>
		/// KEYを指定してオーバレイアイテムを削除します。
		/// </summary>
		/// <param name="key">削除するアイテムのKEY</param>
		public void RemoveFromOverlayItemsByKey(string key)
		{
			if (this.OverlayItemDictionary.ContainsKey(key))
			{
				lock (this.OverlayItemRemoveSyncRoot)
				{
					ModuleMapViewItem item = this.OverlayItemDictionary[key];
					this.OverlayItemList.Remove(item);
					this.OverlayItemDictionary.Remove(key);
				}
			}
		}

		/// <summary>
		/// オーバレイアイテムをクリアします。
		/// </summary>
		public void ClearOverlayItems()
		{
			lock (this.OverlayItemRemoveSyncRoot)
			{
				this.OverlayItemList.Clear();
				this.OverlayItemDictionary.Clear();
			}
		}

		/// <summary>
		/// マップバッファを更新します。
		/// </summary>
		/// <param name="fieldImageHandler">フィールド画像ハンドラ</param>
		/// <param name="mod">GIS情報モジュール</param>
		public void Update(IFieldImageHandler fieldImageHandler, GeoInfoModule mod)
		{
			// The front and back references stay null until the first Update, which binds them
			// from the current indices; after that FlipBuffer keeps them current.
			if (this._FrontBuffer == null || this._BackBuffer == null)
			{
				this._FrontBuffer = this._ModuleMapViewBuffers[this._FrontBufferIndex];
				this._BackBuffer = this._ModuleMapViewBuffers[this._BackBufferIndex];
			}


			// Refreshes the controller's own rendering area; the back buffer's area is recomputed
			// later in PaintMap from the values copied below.
			this.ViewParameter.UpdateRenderingArea();

			var viewParam = this._BackBuffer.ViewParameter;
			// Only the reference point and scale are copied into the back buffer's view
			// parameters; its other view settings are left as they are.
			viewParam.RefUtmPoint = this.ViewParameter.RefUtmPoint;
			viewParam.PixelPerMeter = this.ViewParameter.PixelPerMeter;


			// バックバッファのデバイスコンテキストが設置されていない場合
			if (this._BackBuffer.Bitmap == null || this._BackBuffer.Canvas == null) return;

			// When the back buffer has no bitmap or canvas, the return above leaves the buffers
			// unflipped and raises no events.
			lock (this._BufferResettingSyncObject)
			{
				// 描画バッファをペイント
				try
				{
					// Level 0 paints only the registered modules, not their children. An exception
					// thrown while painting is caught here, so the events and the flip below still
					// run with whatever part was drawn.
					this.PaintMap(this._BackBuffer, 0, fieldImageHandler, mod);
				}
				catch (Exception)
				{
				}

				// バッファが書き終わったことをビューに知らせる処理を発行します。
				this.OnBackBufferPainted();

				// バッファをフリップ処理
				this.FlipBuffer();

				// バッファが入れ替わったことをビューに知らせる処理を発行します。
				this.OnBufferFlipped();
			}
		}

		/// <summary>
		/// ナビ地図ビューにバッファが書き終わったことを知らせます。
		/// 表示メソッドを呼び出していません。
		/// </summary>
		public event EventHandler<ModuleMapViewBufferEventArgs> BackBufferPainted;

		/// <summary>
		/// BackBufferPaintedイベントを発生させます。
		/// </summary>
		protected virtual void OnBackBufferPainted()
		{
			// Raised before the flip, so the buffer passed is the one just painted and not yet
			// shown; after FlipBuffer that same buffer becomes the front buffer.
			if (this.BackBufferPainted != null)
			{
				this.BackBufferPainted(this,
					new ModuleMapViewBufferEventArgs(this._BackBuffer));
			}
		}

		/// <summary>
		/// ナビ地図ビューにバッファが入れ替わったことを知らせます。
		/// </summary>
		public event EventHandler<ModuleMapViewBufferEventArgs> BufferFlipped;

		/// <summary>
		/// BufferFlippedイベントを発生させます。
		/// </summary>
		protected virtual void OnBufferFlipped()
		{
			// Raised after the flip with the new front buffer, which is the one Update just
			// painted.
			if (this.BufferFlipped != null)
			{
				this.BufferFlipped(this,
					new ModuleMapViewBufferEventArgs(this._FrontBuffer));
			}
		}

		/// <summary>
		/// 表示バッファと描画バッファを入れ替えます。
		/// </summary>
		private void FlipBuffer()
		{
			// Example with two buffers: front 0 and back 1 become 1 and 0 after one flip, and 0
			// and 1 after the next.
			this._FrontBufferIndex++;
			this._FrontBufferIndex %= NumOfBuffers;

			this._BackBufferIndex++;
			this._BackBufferIndex %= NumOfBuffers;

			lock (this._BufferFlippingSyncObject)
			{
				this._FrontBuffer = this._ModuleMapViewBuffers[this._FrontBufferIndex];
				this._BackBuffer = this._ModuleMapViewBuffers[this._BackBufferIndex];
			}
		}

		/// <summary>
		/// ナビ地図バッファ制御クラスが描画に利用する
		/// ビットマップのサイズを再構成します。
		/// </summary>
		/// <param name="size">ビットマップサイズ</param>
		public void ResetBitmapSize(SysSize size)
		{
			this.ResetBitmapSize(size.Width, size.Height);
		}

		/// <summary>
		/// ナビ地図バッファ制御クラスが描画に利用する
		/// ビットマップのサイズを再構成します。
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		public void ResetBitmapSize(int width, int height)
		{
			// The reference screen point becomes the bitmap centre: for 800 by 600 it is (400,
			// 300).
			this.BitmapSize = new SysSizeF(width, height);
			this.ViewParameter.ScreenSize = new SysSize(width, height);
			this.ViewParameter.RefScreenPoint = new SysPointF(width / 2f, height / 2f);

			// Every buffer is resized under the reset lock, so resizing cannot run during the
			// paint in Update.
			lock (this.BufferResettingSyncObject)
			{
				// すべてのバッファをリセット
				for (int i = 0; i < NumOfBuffers; i++)
				{
					this._ModuleMapViewBuffers[i].ResetBitmapSize(width, height);
				}
			}
		}

		#endregion

		#region Painting Methods

		/// <summary>
		/// 地図を描画します。
		/// </summary>
		/// <param name="moduleMapViewBuffer">描画対象の地図バッファ</param>
		/// <param name="level">Children展開の深さ，0はLeaf，-1は無限</param>
		/// <param name="fieldImageHandler">フィールド画像ハンドラ</param>
		/// <param name="mod">GIS情報モジュール</param>
		/// <remarks>
		/// このメソッドは子スレッドから呼び出してください。
		/// </remarks>
		public virtual void PaintMap(ModuleMapViewBuffer moduleMapViewBuffer,
			int level, IFieldImageHandler fieldImageHandler, GeoInfoModule mod)
		{
			if (moduleMapViewBuffer == null) throw new ArgumentNullException(nameof(moduleMapViewBuffer));

			// Erasing with BaseColor makes each paint start from a blank background; the rendering
			// area is recomputed so clipping uses this buffer's current reference point and scale.
			moduleMapViewBuffer.Bitmap.EraseColor(BaseColor.ToArgb());
			moduleMapViewBuffer.ViewParameter.UpdateRenderingArea();
		

			this._PaintMesh.Draw(
				moduleMapViewBuffer.Canvas,
				moduleMapViewBuffer.ViewParameter,
				fieldImageHandler,
				mod);


			int paintedCount = 0;


			// Items are painted in list order, so later items draw over earlier ones; the item
			// lock is held for the whole loop, so adding and clearing wait until painting ends.
			lock (this.ItemRemoveSyncRoot)
			{
				for (int i = 0; i < this.ItemList.Count; i++)
				{
					ModuleMapViewItem currentItem = this.ItemList[i];
					GeoInfoModule module = currentItem.Module;
					paintedCount += this.PaintModules(moduleMapViewBuffer, module, level);
				}
			}


			lock (this.OverlayItemRemoveSyncRoot)
			{
				for (int i = 0; i < this.OverlayItemList.Count; i++)
				{
					ModuleMapViewItem currentItem = this.OverlayItemList[i];
					GeoInfoModule module = currentItem.Module;
					paintedCount += this.PaintModules(moduleMapViewBuffer, module, level);
				}
			}
		}

		/// <summary>
		/// Paints the module, then, while level is positive, recurses into each child that is a
		/// GeoInfoModule with level reduced by one. Example: level 2 paints the module, its
		/// children and its grandchildren, while level 0 or below paints the module alone. The
		/// count includes modules that PaintModule skips after clipping.
		/// </summary>
		private int PaintModules(ModuleMapViewBuffer moduleMapViewBuffer, GeoInfoModule gimod, int level)
		{
			int paintedCount = 0;

			// 自身を描画
			this.PaintModule(moduleMapViewBuffer, gimod);
			paintedCount++;

			// 子モジュールを表示
			if (level > 0)
			{
				level--;

				for (int i = 0; i < gimod.Children.Length; i++)
				{
					Module child = gimod.Children[i];
					// Children of other module types are skipped along with their whole subtrees.
					GeoInfoModule giChild = child as GeoInfoModule;
					if (giChild != null)
					{
						paintedCount += this.PaintModules(
							moduleMapViewBuffer, giChild, level);
					}
				}
			}


			return paintedCount;
		}

		private void PaintModule(ModuleMapViewBuffer moduleMapViewBuffer, GeoInfoModule giMod)
		{
			var viewParam = moduleMapViewBuffer.ViewParameter;

			Polygon boundary = giMod.Boundary;
			Shape shape = giMod.Shape;
			// Clipping tests the boundary when there is one and the shape otherwise; a module with
			// neither, or whose test shape fails CheckClipping, paints nothing.
			Shape generalShape = boundary != null ? (Shape)boundary : shape;

			if (generalShape == null || !viewParam.CheckClipping(generalShape)) return;


			ShapePainter painter = null;

			bool paintBoundary = (boundary != null);
			// The shape is painted separately only when it exists and is not the same object as
			// the boundary, so a module whose shape is its boundary is drawn once.
			bool paintShape = (boundary != shape && shape != null);
			bool fillAttr = this.FillAttribute;
			bool hasContainsAttrInfo = false;
			if (this.NumericAttributeInfo != null && shape != null)
			{
				string attrName = this.NumericAttributeInfo.Name;
				hasContainsAttrInfo = shape.NumericAttributeInfo.ContainsKey(attrName);
			}
			// Attribute drawing needs the shape to be painted, all three attribute settings to be
			// set, and the shape to carry a numeric attribute of the selected name; if any is
			// missing, only plain fills and outlines are drawn.
			bool drawAttr =
				(paintShape &&
				this.NumericAttributeInfo != null &&
				this.NumericAttributeColorInfo != null &&
				this.Interpolator != null) && hasContainsAttrInfo;


			// The painter is chosen by the shape's runtime type, tested in this order, so the
			// first match wins.
			if (shape is Polygon) painter = this.PolygonPainter;
			else if (shape is Polyline) painter = this.PolylinePainter;
			else if (shape is GridPoints)
			{
				painter = this.PointsPainter;

				// Ｇポイントの場合はバウンダリを取得しておく
				if (boundary == null)
				{
					var gp = (GridPoints)shape;
					boundary = gp.GetGridArea();
					paintBoundary = false;
				}
			}
			else if (shape is Points) painter = this.TrackPointsPainter;


			var canvas = moduleMapViewBuffer.Canvas;
			// Fills use polygonPenColor, and outlines use shapePenColor, which differs for the
			// selected module.
			SysColor polygonPenColor = SysColor.FromArgb(96, 48, 72, 48);

			SysColor shapePenColor;
			if (giMod == this.SelectedGeoInfoModule)
			{
				shapePenColor = SysColor.FromArgb(255, 128, 48, 48);
			}
			else
			{
				shapePenColor = SysColor.FromArgb(255, 48, 72, 48);
			}


			double shapePenWidth = 0.75;
			Vector3 refVec = new Vector3(0, 0, 0);


			// バウンダリポリゴンを描画する場合
			if (paintBoundary)
			{
				// All fills run before any outline, so the outlines drawn below stay visible on
				// top of this module's fills.
				this.PolygonPainter.FillShape(
					boundary, boundary, canvas, viewParam, polygonPenColor, shapePenWidth);
			}

			// 配置図アイテムを描画する場合
			if (paintShape)
			{
				painter.FillShape(
					shape, boundary, canvas, viewParam, polygonPenColor, shapePenWidth);
			}

			// 配置図アイテムを属性情報に従って着色する場合
			if (drawAttr && fillAttr && boundary != null)
			{
				// Attribute colouring also needs a boundary, so a grid shape qualifies through the
				// grid area set above, while a polyline without a boundary does not.
				painter.FillShape(
					shape, boundary, canvas, viewParam,
					this.NumericAttributeInfo, this.NumericAttributeColorInfo, this.Interpolator);
			}


			// バウンダリポリゴンを描画する場合
			if (paintBoundary)
			{
				((ShapePainter)this.PolygonPainter).DrawShape(
					boundary, canvas, viewParam, shapePenColor, shapePenWidth, refVec);
			}

			// 配置図アイテムを描画する場合
			if (paintShape)
			{
				painter.DrawShape(
					shape, canvas, viewParam, shapePenColor, shapePenWidth, refVec);
			}

			// 配置図アイテムの属性情報を描画する場合
			if (drawAttr && this.DrawAttribute)
			{
				// Attribute values are drawn last, over the outlines.
				painter.DrawShape(
					shape, canvas, viewParam, this.NumericAttributeInfo, this.NumericAttributeColorInfo, this.Interpolator, refVec);
			}
		}

		#endregion

		#region IDisposable メンバ

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// このクラスが利用しているバッファを開放します。
		/// </summary>
		/// <param name="disposing">このメソッドが明示的に呼び出される場合はtrue</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Buffers are disposed under the reset lock, so an Update that is already painting
				// finishes before its buffers are disposed; with disposing false nothing is
				// released.
				lock (this._BufferResettingSyncObject)
				{
					for (int i = 0; i < NumOfBuffers; i++)
					{
						if (this._ModuleMapViewBuffers[i] != null)
							this._ModuleMapViewBuffers[i].Dispose();
					}
				}
			}

			this._IsDisposed = true;
		}

		#endregion
	}

	/// <summary>
	/// 「ナビ地図バッファが入れ替わったことを知らせるイベント」の
	/// 引数クラスです。
	/// </summary>
	public class ModuleMapViewBufferEventArgs : EventArgs
	{
		/// <summary>
		/// 入れ替え後の表示バッファを取得します。
		/// </summary>
		public ModuleMapViewBuffer NavigatorMapBuffer { get; private set; }

		/// <summary>
		/// ナビバッファが入れ替わったことを知らせるイベントの
		/// 引数クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="mapBuffer">入れ替え後の表示バッファ</param>
		public ModuleMapViewBufferEventArgs(ModuleMapViewBuffer mapBuffer)
		{
			this.NavigatorMapBuffer = mapBuffer;
		}
	}
}
