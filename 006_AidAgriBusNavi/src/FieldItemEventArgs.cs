/*
 * Event data carrying one FieldItem, fixed when the args are created.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class FieldItemEventArgs : EventArgs
	{
		public FieldItem FieldItem { get; private set; }

		public FieldItemEventArgs(FieldItem fieldItem)
		{
			this.FieldItem = fieldItem;
		}
	}
}
