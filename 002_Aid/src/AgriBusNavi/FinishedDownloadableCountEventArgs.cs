/*
 * Carries three counts to event handlers: fields, task records and reference lines. The
 * constructor stores them as given, and the values are read-only afterwards.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class FinishedDownloadableCountEventArgs : EventArgs
	{
		#region プロパティ
		public int Fields { get; private set; }
		public int TaskRecords { get; private set; }
		public int Reflines { get; private set; }

		#endregion

		#region コンストラクタ
		public FinishedDownloadableCountEventArgs(int fields, int taskrecords, int reflines)
		{
			// プロパティの設定
			this.Fields = fields;
			this.TaskRecords = taskrecords;
			this.Reflines = reflines;
		}

		#endregion
	}
}
