/*
 * Carries a settings object and an integer index to event handlers; both are set once at
 * construction.
 */
using System;
using Aid.AgriBusConnect;

namespace Aid.AgriBusNavi
{
	public class SettingDocumentEventArgs: EventArgs
	{
		public NaviSettingsBase Setting { get; private set; }
		public int Index { get; private set; }

		public SettingDocumentEventArgs(NaviSettingsBase setting, int index)
		{
			this.Setting = setting;
			this.Index = index;
		}
	}
}
