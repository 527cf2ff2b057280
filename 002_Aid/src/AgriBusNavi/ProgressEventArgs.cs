/*
 * Carries a progress value limited to 0–100 for event handlers. The constructor clamps it, so -5
 * becomes 0 and 130 becomes 100.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class ProgressEventArgs : EventArgs
	{
		#region プロパティ
		public int ProgressPercentage { get; private set; }
		#endregion

		#region コンストラクタ
		public ProgressEventArgs(int progressPercentage)
		{
			if (progressPercentage < 0)
				this.ProgressPercentage = 0;
			else if (100 < progressPercentage)
				this.ProgressPercentage = 100;
			else
				// プロパティの設定
				this.ProgressPercentage = progressPercentage;
		}

		#endregion
	}
}
