/*
 * Carries the StorageManager load type that a finished load reports to its event handlers.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class FinishedLoadAllEventArgs : EventArgs
	{
		#region プロパティ
		public StorageManager.LoadType LoadType { get; private set; }
		#endregion

		#region コンストラクタ
		public FinishedLoadAllEventArgs(StorageManager.LoadType loadType)
		{
			// プロパティの設定
			this.LoadType = loadType;
		}

		#endregion
	}
}
