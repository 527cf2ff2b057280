/*
 * Event arguments that carry one text message, fixed at construction.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class TextMessagingEventArgs : EventArgs
	{
		public string Message { get; private set; }

		public TextMessagingEventArgs(string message)
		{
			this.Message = message;
		}
	}
}
