/*
 * Event data that carries an AgriBusNaviServiceSettings object, fixed when the args are created.
 */
using System;

namespace Aid.AgriBusNavi
{
	public class AgriBusNaviServiceSettingsEventArgs : EventArgs
	{
		public AgriBusNaviServiceSettings Settings { get; private set; }

		public AgriBusNaviServiceSettingsEventArgs(AgriBusNaviServiceSettings settings)
		{
			Settings = settings;
		}
	}
}
