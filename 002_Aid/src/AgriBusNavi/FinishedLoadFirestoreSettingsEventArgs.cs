/*
 * Event arguments for a finished settings load; they carry no data.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class FinishedLoadFirestoreSettingsEventArgs : EventArgs
	{
		public FinishedLoadFirestoreSettingsEventArgs() : base()
		{

		}
	}
}
