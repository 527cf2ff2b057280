/*
 * Carries one text message, set in the constructor and read-only afterwards, to event handlers.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class MessagingEventArgs : EventArgs
	{
		#region プロパティ
		public string Message { get; private set; }

		#endregion

		#region コンストラクタ
		public MessagingEventArgs(string message)
		{
			// プロパティの設定
			this.Message = message;
		}

		#endregion
	}
}
