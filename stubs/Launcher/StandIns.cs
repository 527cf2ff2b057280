// The host's start of the loopback stand-ins of the servers the program reaches, in the launcher's own
// process (the Firebase Auth stand-in knows the custom tokens of the account stand-in only there): the
// account server, the MQTT broker with the build's test certificates, the help-desk server; and the
// program's own settings that point it at them.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using AgriBusConnect.Stubs;
using Stubs.Servers;

namespace Launcher
{
	public sealed class StandIns : IDisposable
	{
		public AccountServer Account { get; } = new AccountServer().Start();

		/// <summary>The broker's certificate and the test root, copied beside the launcher from 006_AidAgriBusNavi/obj/MqttCertificates.</summary>
		public MqttBroker Broker { get; } = new MqttBroker(
			X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(AppContext.BaseDirectory, "broker.pfx"), null),
			X509CertificateLoader.LoadCertificateFromFile(Path.Combine(AppContext.BaseDirectory, "AmazonRootCA1.pem")));

		/// <summary>Takes the API token of the app's remote config defaults (empty).</summary>
		public HelpDeskServer HelpDesk { get; } = new HelpDeskServer("").Start();

		/// <summary>One line per stand-in: where it listens.</summary>
		public void Print()
		{
			Console.WriteLine("Account server (stubs/AccountServer): " + Account.BaseUrl);
			Console.WriteLine("MQTT broker (stubs/Servers/MqttBroker.cs): TLS on 127.0.0.1:" + Broker.Port);
			Console.WriteLine("Help-desk server (stubs/Servers/HelpDeskServer.cs): " + HelpDesk.TicketsUrl);
		}

		/// <summary>Points the program's settings that stand before the app's service at the stand-ins.</summary>
		public void Point()
		{
			ManagerClient.RegionUrl = Account.BaseUrl + "region";
			MQTTConfig.BrokerHostOnThisMachine = "127.0.0.1";
			MQTTConfig.BrokerPortOnThisMachine = Broker.Port;
			StatusDialogFragment.HelpDeskTicketsUrl = HelpDesk.TicketsUrl;
		}

		/// <summary>The session's account and navi clients and the storage's item and settings sync.</summary>
		public void Point(AgriBusNaviService service)
		{
			service.ConnectSession.ManagerClient.BaseUrl = service.ConnectSession.NaviClient.BaseUrl = Account.BaseUrl;
			var storage = service.StorageManager;
			storage.FieldItemHandler.Sync.BaseUrl = storage.TaskRecordItemHandler.Sync.BaseUrl = storage.RefLineItemHandler.Sync.BaseUrl = Account.BaseUrl;
			storage.GnssSettingsItemHandler.Sync.BaseUrl = storage.GnssCorrectionSettingsItemHandler.Sync.BaseUrl = storage.ImuSettingsItemHandler.Sync.BaseUrl = Account.BaseUrl;
			storage.VehicleSettingsItemHandler.Sync.BaseUrl = storage.AutoSteerSettingsItemHandler.Sync.BaseUrl = storage.ImplementSettingsItemHandler.Sync.BaseUrl = Account.BaseUrl;
		}

		public void Dispose()
		{
			HelpDesk.Dispose();
			Broker.Dispose();
			Account.Dispose();
		}
	}
}
