/*
 * Fetches GNSS correction data over TCP, decodes it into RTCM messages and hands each message to
 * an IRtcmMessageHandler. Start queues ConnectionLoop on a pool thread. While IsWorking is set and
 * the app's connect session is online, that loop runs one session per pass in raw TCP, NTRIP v1 or
 * Hokuren mode, then waits two seconds. NTRIP v1 first fetches the caster's source table on its
 * own connection and then requests the mount point; Hokuren logs in once before the loop and logs
 * out after it. Every mode feeds bytes into the one RtcmDecoder and drains it, reports state
 * through ChangeStatus and StatusChanged, and raises ErrorOccured on failures.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Amib.Threading;
using Android.App;
using Android.Content.PM;
using Android.Util;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.Rtcm;
using Aid.Utility;
using Microsoft.AppCenter.Crashes;

namespace Aid.Ntrip {
    /// <summary>
    /// One instance holds one connection setup, and its decoder, line converter and source table
    /// are reused by every session it runs.
    /// </summary>
    public class GnssCorrectionDataStreamClient {
        #region constants
        public const string DefaultHost = "127.0.0.1";
        public const string DefaultMountPoint = "MountPoint";

        public const int DefaultPort = 5000;
        public const string DefaultUserName = "username";
        public const string DefaultPassword = "password";

        /// <summary>
        /// Milliseconds ConnectionLoop sleeps after each pass, whether or not a session ran.
        /// </summary>
        private const int ConnectSessionInterval = 2000;
        private const int ConnectionTimeout = 15;

        /// <summary>
        /// Starting value of ConnectionTimeoutSecond; ReceiveCorrectionData reads this constant
        /// directly, so its silence limit stays at 15 s.
        /// </summary>
        private const double DefaultConnectionTimeoutSecond = 15.0;

        /// <summary>
        /// {0} is the mount point, {1} the user agent and {2} an Authorization line or nothing; the
        /// last CRLF ends the headers. For mount point "ABC" the first line is "GET /ABC HTTP/1.0",
        /// and an empty mount point gives "GET / HTTP/1.0", which GetMountPointListRaw uses to ask
        /// for the source table.
        /// </summary>
        private const string ConnectionStringFormatBase =  "GET /{0} HTTP/1.0\r\n" +
                                                                "User-Agent: NTRIP {1}\r\n" +
                                                                "Accept: */*\r\n" +
                                                                "Connection: close\r\n" +
                                                                "{2}" + // Authorization section (rtripv1 authentication)
                                                                "\r\n";
        private const string NtripClientName = "AgriBus-NAVI";
        private const string AuthFormatBase = "Authorization: Basic {0}\r\n";
        /// <summary>
        /// Fields are client name, app version name, device model and Android version string,
        /// filled in by SendConnectionString.
        /// </summary>
        private const string UserAgentFormatBase = "{0}/{1}-{2}/Android {3}";

        /// <summary>
        /// ConnectionLoop ends with RetryTimesOver only when RetryTimesCount is above this, so 51
        /// or more.
        /// </summary>
        private const int RetryTimesAllowed = 50;


        #endregion
        #region constants -Hokuren
        /// <summary>
        /// Port on the Hokuren host that takes the login and logout commands; the data port is
        /// taken from Port through BasePort.
        /// </summary>
        public const int LoginPort = 7001;

        #endregion

        #region Properties and variables

        public ConnectionStatusEnum ConnectionStatus {
            get;
            private set;
        }
        /// <summary>
        /// NtripV1Loop adds one at the end of each session and sets it to 0 when a stream ends, so
        /// after a streamed session it stands at 1. Stop(true) also sets it to 0.
        /// </summary>
        public int RetryTimesCount {
            get;
            set;
        }

        public event EventHandler<ConnectionStatusEventArgs> StatusChanged;
        public event EventHandler<ConnectionErrorEventArgs> ErrorOccured;
        /// <summary>
        /// When set, the wait for a receiver GGA sentence is skipped and each periodic send carries
        /// only "\r\n".
        /// </summary>
        public bool UseManualGgaMessage {
            get;
            set;
        }
        /// <summary>
        /// Turns on the once-per-second send to the server in ReceiveCorrectionData and the wait
        /// for a GGA sentence in NtripV1Loop.
        /// </summary>
        public bool SendGgaMessage {
            get;
            set;
        }
        public IRtcmMessageHandler RtcmMessageHandler {
            get;
            set;
        }
        /// <summary>
        /// Optional pool; Start uses it when given and the .NET pool otherwise.
        /// </summary>
        private SmartThreadPool ThreadPool {
            get;
            set;
        }
        /// <summary>
        /// Counts the passes that ran a session; NtripV1Loop reports OfflineMountPoint only when
        /// this is a multiple of 5.
        /// </summary>
        private ulong ConnectionLoopCounter {
            get;
            set;
        }
        /// <summary>
        /// Stop flag: Start sets it and Stop clears it. ConnectionLoop, ReceiveCorrectionData,
        /// HokurenLoop and the GGA wait poll it, so a stop takes effect at their next check.
        /// </summary>
        public bool IsWorking {
            get;
            private set;
        }

        /// <summary>
        /// Seconds allowed for the source-table reply, for the NTRIP reply wait and for silence in
        /// HokurenLoop.
        /// </summary>
        public double ConnectionTimeoutSecond {
            get;
            private set;
        } = DefaultConnectionTimeoutSecond;
        /// <summary>
        /// The receiver's last GGA sentence, which is sent back to the caster.
        /// </summary>
        public string LastGxggaMessage {
            get;
            set;
        }

        /// <summary>
        /// Bytes go in one at a time; the code treats a null or empty result from GetNextLine as no
        /// complete line yet.
        /// </summary>
        private Utility.BytesToLineStringConverter BytesToLineStringConverter {
            get;
            set;
        } = new BytesToLineStringConverter();
        /// <summary>
        /// Read once in the constructor; its VersionName goes into the User-Agent.
        /// </summary>
        private PackageInfo PackageInfo {
            get;
            set;
        }

        #endregion
        #region Properties
        public ConnectionProtocolEnum ConnectionProtocol {
            get;
            set;
        } = ConnectionProtocolEnum.NtripV1;

        public string Host {
            get;
            set;
        } = DefaultHost;
        public int Port {
            get;
            set;
        } = DefaultPort;
        public string UserName {
            get;
            set;
        } = DefaultUserName;
        public string Password {
            get;
            set;
        } = DefaultPassword;
        public string MountPoint {
            get;
            set;
        } = DefaultMountPoint;
        /// <summary>
        /// Filled from the last source-table reply, with only MountPoint set on each entry. Start,
        /// Stop(true) and every "SOURCETABLE 200 OK" line clear it.
        /// </summary>
        public List<SourceTableDataStreamElement> SourceTable {
            get;
        } = new List<SourceTableDataStreamElement>();

        /// <summary>
        /// Kept across reads and sessions because an RTCM message can arrive split over several
        /// reads.
        /// </summary>
        private RtcmDecoder RtcmDecoder {
            get;
            set;
        } = new RtcmDecoder();
        #endregion Properties

        #region Methods
        /// <summary>
        /// Reads the package info through the Android application context, so the app must be
        /// running when the client is built.
        /// </summary>
        public GnssCorrectionDataStreamClient(IRtcmMessageHandler rtcmHandler) {
            RtcmMessageHandler = rtcmHandler;
            var context = Application.Context;
            PackageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        public GnssCorrectionDataStreamClient(SmartThreadPool threadPool, IRtcmMessageHandler rtcmHandler) : this(rtcmHandler) {
            this.ThreadPool = threadPool;
        }

        /// <summary>
        /// Does nothing while the status is ConnectionStarted or ReceivingData, so a repeat call
        /// during an active session does not queue a second loop.
        /// </summary>
        public void Start() {
            if(this.ConnectionStatus == ConnectionStatusEnum.ReceivingData || this.ConnectionStatus == ConnectionStatusEnum.ConnectionStarted) {
                return;
            }
            this.IsWorking = true;
            // Cleared so IsMpOnline does not match against a list from an earlier run.
            this.SourceTable.Clear();
            if(this.ThreadPool != null) {
                this.ThreadPool.QueueWorkItem((object _) => {
                    this.ConnectionLoop();
                    return null;
                });
            } else {
                System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                    this.ConnectionLoop();
                });
            }
        }

        /// <summary>
        /// Clearing IsWorking lets the worker finish at its next check. With retryClear the count
        /// and table are reset and ConnectionStopped is reported at once; ConnectionLoop reports
        /// its own final status again when it exits.
        /// </summary>
        public void Stop(bool retryClear) {
            if(retryClear) {
                this.RetryTimesCount = 0; 
                this.SourceTable.Clear(); 
                this.ChangeStatus(ConnectionStatusEnum.ConnectionStopped);
            }
            this.IsWorking = false;
        }

        /// <summary>
        /// Return false when server did not respond
        /// </summary>
        public bool GetMountPointListRaw() {
            // Separate short connection: the empty mount point asks the caster for its source
            // table. Returns true only when an ENDSOURCETABLE line arrives within
            // ConnectionTimeoutSecond.
            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    socket.Connect(this.Host, this.Port);
                    this.SendConnectionString(socket, string.Empty);
                } catch(Exception exc) {
                    this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ServerDidNotRespond));
                    Crashes.TrackError(exc);
                    return false;
                }
                try {
                    bool successful = false;
                    // 0 while waiting for the "SOURCETABLE 200 OK" line, 1 while reading table
                    // rows.
                    int state = 0;
                    var start = DateTime.Now;
                    // The converter is cleared once per request, so a line split across two
                    // passes of the outer loop builds up as it does across reads within one.
                    this.BytesToLineStringConverter.Clear();
                    // If the server keeps the socket open without sending ENDSOURCETABLE, this
                    // polls every 100 ms until the timeout and then returns false.
                    while((DateTime.Now - start).TotalSeconds < this.ConnectionTimeoutSecond) {
                        // Everything already buffered is drained before the 100 ms sleep.
                        while(0 < socket.Available) {
                            int length = socket.Available;
                            var buffer = new byte[length];
                            int receivedBytes = socket.Receive(buffer: buffer, size: length, socketFlags: SocketFlags.None);
                            for(int i = 0; i < receivedBytes; i++) {
                                // Feeding a single byte and asking for a line each time takes
                                // every line out as soon as it is complete. In state 0, lines
                                // other than the two cases below are ignored.
                                BytesToLineStringConverter.AppendByteArray(buffer, i, 1);
                                string line = BytesToLineStringConverter.GetNextLine();
                                if(!string.IsNullOrEmpty(line)) {
                                    if(state == 0) {
                                        switch(line) {
                                            // A refusal does not end the request; the wait goes
                                            // on, so bad credentials end in a timeout and false.
                                            case "401 Unauthorized":
                                                continue;
                                            case "SOURCETABLE 200 OK":
                                                this.SourceTable.Clear();
                                                state++;
                                                continue;
                                        }
                                    } else {
                                        // The rest of the current data is still read; the outer
                                        // loop breaks only after the inner drain.
                                        if(line.StartsWith("ENDSOURCETABLE")) {
                                            successful = true;
                                        } else if(line.StartsWith("STR")) {
                                            // Row fields are split on ';' and the second one is
                                            // the mount point, so "STR;ABC;..." adds "ABC".
                                            var splittedLine = line.Split(';');
                                            if(splittedLine != null) {
                                                var sourceTableElement = new SourceTableDataStreamElement {
                                                    MountPoint = splittedLine[1]
                                                };
                                                this.SourceTable.Add(sourceTableElement);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if(successful) {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    socket.Disconnect(false);
                    return successful;
                } catch(Exception exc) {
                    this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ServerDidNotRespond));
                    Crashes.TrackError(exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread until IsWorking is cleared. A failed Hokuren login returns at once
        /// and leaves the Unauthorized or ConnectionError status set by HokurenLogin, without the
        /// final status below.
        /// </summary>
        public void ConnectionLoop() {
            ChangeStatus(ConnectionStatusEnum.ConnectionStarted);
            if(this.ConnectionProtocol == ConnectionProtocolEnum.Hokuren && !this.HokurenLogin()) {
                return;
            }
            // Starting at 0 makes the first pass a multiple of 5, so the first offline mount point
            // check reports at once.
            this.ConnectionLoopCounter = 0;
            while(this.IsWorking) {
                // While the session is not online nothing is fetched; the interval is waited all
                // the same, so the loop does not spin until the state changes.
                if(AgriBusNaviService.Instance.ConnectSession.NetworkStatus == NetworkStatusEnum.Online) {
                    switch(ConnectionProtocol) {
                        case ConnectionProtocolEnum.TcpRaw:
                            this.TcpRawDataConection();
                            break;
                        case ConnectionProtocolEnum.NtripV1:
                            this.NtripV1Loop();
                            break;
                        case ConnectionProtocolEnum.Hokuren:
                            this.HokurenLoop();
                            break;
                    }
                    // Only passes that ran a session are counted.
                    this.ConnectionLoopCounter++;
                }
                Thread.Sleep(ConnectSessionInterval);
            }
            // Logout runs only after the loop has ended, so one login covers every HokurenLoop
            // session of the run.
            if(this.ConnectionProtocol == ConnectionProtocolEnum.Hokuren) {
                this.HokurenLogout();
            }
            if(this.RetryTimesCount > RetryTimesAllowed) {
                ChangeStatus(ConnectionStatusEnum.RetryTimesOver);
            } else {
                ChangeStatus(ConnectionStatusEnum.ConnectionStopped);
            }
        }

        /// <summary>
        /// One NTRIP v1 session: refresh the source table, check the mount point, optionally wait
        /// for GGA, then send the request and read the reply, streaming data when the caster
        /// accepts.
        /// </summary>
        public void NtripV1Loop()  {
            if(string.IsNullOrEmpty(this.MountPoint)) {
                ChangeStatus(ConnectionStatusEnum.ConnectionError);
                this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.NoMountPoint));
            }
            if(this.RetryTimesCount > RetryTimesAllowed) {
                Stop(retryClear: false);

            }
            // Every session fetches the source table again first; an unreachable caster also ends
            // here, with ErrorOccured already raised by GetMountPointListRaw.
            if(!this.GetMountPointListRaw()) {
                ChangeStatus(ConnectionStatusEnum.MissingMountPoint);
                return;
            }
            // For hosts with this suffix the mount point must start with "00" and appear in the
            // source table, or the session ends without connecting.
            if(Host.EndsWith("caster.correction-service.example")) {
                if(!MountPoint.StartsWith("00")) { return; }
                if(!this.IsMpOnline) {
                    // With the counter at 0, 5, 10 and so on, at most one OfflineMountPoint status
                    // is sent per five passes.
                    if(this.ConnectionLoopCounter % 5 == 0){ ChangeStatus(ConnectionStatusEnum.OfflineMountPoint); } return;
                }
            }
            if(this.SendGgaMessage) {
                // The request is not sent until the receiver has given a GGA sentence, because the
                // stream loop sends that sentence back every second. Clearing IsWorking is the
                // only way out of this wait.
                if(!this.UseManualGgaMessage) {
                    // The request is not sent until the receiver has given a GGA sentence,
                    // because the stream loop sends that sentence back every second. Clearing
                    // IsWorking is the only way out of this wait.
                    while(string.IsNullOrEmpty(this.LastGxggaMessage)) {
                        if(!this.IsWorking) {
                            return;
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
            // A second connection, this time asking for the mount point's stream.
            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    ChangeStatus(ConnectionStatusEnum.ConnectionStarted);
                    socket.Connect(this.Host, this.Port);
                    this.SendConnectionString(socket, this.MountPoint);
                } catch(Exception exc) {
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ServerDidNotRespond));
                    Crashes.TrackError(exc);
                    return;
                }
                try {
                    this.BytesToLineStringConverter.Clear();
                    var lastMessageReceived = DateTime.Now;
                    // The deadline counts from sending the request; lastMessageReceived is
                    // assigned only here, so a caster that never gives a known reply is dropped
                    // after ConnectionTimeoutSecond.
                    while((DateTime.Now - lastMessageReceived).TotalSeconds < this.ConnectionTimeoutSecond) {
                        while(0 < socket.Available) {
                            int length = socket.Available;
                            var buffer = new byte[length];
                            int receivedBytes = socket.Receive(buffer: buffer, size: length, socketFlags: SocketFlags.None);
                            for(int i = 0; i < receivedBytes; i++) {
                                BytesToLineStringConverter.AppendByteArray(buffer, i, 1);
                                string line = BytesToLineStringConverter.GetNextLine();
                                if(!string.IsNullOrEmpty(line)) {
                                    // The reply line may carry text after "ICY 200 OK", so it is
                                    // cut down to match the switch.
                                    if(line.StartsWith("ICY 200 OK")) {
                                        line = "ICY 200 OK";
                                    }
                                    // An NTRIP v1 caster refuses a login with "HTTP/1.0 401
                                    // Unauthorized".
                                    if(line.EndsWith("401 Unauthorized")) {
                                        line = "401 Unauthorized";
                                    }
                                    switch(line) {
                                        case "ICY 200 OK":
                                            // Bytes after the reply line in the same read are
                                            // already correction data.
                                            if(i + 1 < receivedBytes) {
                                                ChangeStatus(ConnectionStatusEnum.ReceivingData);
                                            }
                                            for(int j = i + 1; j < receivedBytes; j++) {
                                                this.RtcmDecoder.AppendBinaryData(buffer[j]);
                                            }
                                            // Ends the byte loop so those data bytes are not also
                                            // fed to the line converter.
                                            i = receivedBytes;
                                            while(this.RtcmDecoder.GetNextMessage() is RtcmMessage rtcmMessage) {
                                                this.RtcmMessageHandler?.OnRtcmMessageReceived(rtcmMessage);
                                            }
                                            // Blocks until 15 s of silence or a stop, then the
                                            // count is reset; the later increment below still
                                            // leaves it at 1.
                                            this.ReceiveCorrectionData(socket);
                                            this.RetryTimesCount = 0;
                                            break;
                                        case "401 Unauthorized":
                                            ChangeStatus(ConnectionStatusEnum.Unauthorized);
                                            break;
                                        // A source table sent in answer to a mount point request
                                        // means the caster does not serve that mount point.
                                        case "SOURCETABLE 200 OK":
                                            ChangeStatus(ConnectionStatusEnum.OfflineMountPoint);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        Thread.Sleep(100);
                    }
                    // Reached after the reply wait times out, including after a stream has ended.
                    this.RetryTimesCount++;
                    socket.Disconnect(reuseSocket: false);
                    return;
                } catch(Exception exc) {
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ServerDidNotRespond));
                    Crashes.TrackError(exc);
                    return;
                }
            }
        }

        /// <summary>
        /// True only for an exact, case-sensitive match of MountPoint against a copy of
        /// SourceTable; an empty table gives false.
        /// </summary>
        public bool IsMpOnline {
            get {
                bool isOnline = false;
                if(this.SourceTable?.Count > 0) {
                    foreach(var mp in this.SourceTable?.ToArray()) {
                        if(this.MountPoint == mp.MountPoint) {
                            isOnline = true;
                        }
                    }
                } 
                return isOnline;
            }
        }

        /// <summary>
        /// A user name of 8 characters is hashed whole and one of 10 without its last two
        /// characters; other lengths skip the hash.
        /// </summary>
        private bool IsCorrectPw {
            get {
                string calculatedPassword = string.Empty;
                switch(this.UserName.Length) {
                    case 8:
                        calculatedPassword = this.CalcPw(this.UserName);
                        break;
                    case 10:
                        calculatedPassword = this.CalcPw(this.UserName.Substring(0, this.UserName.Length - 2));
                        break;
                    default:
                        break;
                }
                return (calculatedPassword == this.Password);
            }
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 lowercase hex characters, of which the first four and last
        /// four are kept, giving 8 characters.
        /// </summary>
        private string CalcPw(string srcStr) {
            MD5 md5 = MD5.Create();
            byte[] ConvertStrToByte = Encoding.UTF8.GetBytes(srcStr);
            byte[] md5hash = md5.ComputeHash(ConvertStrToByte);
            StringBuilder hash = new StringBuilder();
            foreach(var hashByte in md5hash) {
                hash.Append(hashByte.ToString("x2"));
            }
            string result = hash.ToString();
            return result.Substring(0, 4) + result.Substring(result.Length - 4, 4);
        }

        /// <summary>
        /// No request is sent: whatever the server streams is treated as RTCM, and GGA sending
        /// applies as in NTRIP mode.
        /// </summary>
        private void TcpRawDataConection() {
            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    socket.Connect(this.Host, this.Port);

                } catch(Exception exc) {
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ServerDidNotRespond));
                    Crashes.TrackError(exc);
                    return;
                }
                this.ReceiveCorrectionData(socket);
            }
        }

        /// <summary>
        /// Events run on the calling worker thread, so handlers that touch UI must switch threads.
        /// The event fires even when the status is unchanged; ReceiveCorrectionData raises
        /// ReceivingData on every read that has data.
        /// </summary>
        private void ChangeStatus(ConnectionStatusEnum connectionStatus) {
            ConnectionStatus = connectionStatus;
            StatusChanged?.Invoke(this, new ConnectionStatusEventArgs(connectionStatus));
        }

        /// <summary>
        /// ASCII encoding turns characters outside ASCII into '?'.
        /// </summary>
        private string ToBase64(string str) {
            var encoding = Encoding.ASCII;
            var buffer = encoding.GetBytes(str);
            return Convert.ToBase64String(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The Authorization value is Base64 of "user:password", so "user:pw" becomes
        /// "dXNlcjpwdw==". An empty user name leaves the header out.
        /// </summary>
        private void SendConnectionString(Socket socket, string mountPoint) {
            string authSection;
            if(this.UserName.Length > 0) {
                var p = !string.IsNullOrEmpty(this.Password) ? this.Password : string.Empty;
                var base64 = this.ToBase64(this.UserName + ":" + p);
                authSection = string.Format(AuthFormatBase, base64);
            } else {
                authSection = string.Empty;
            }

            string userAgentString = string.Format(UserAgentFormatBase, NtripClientName, this.PackageInfo.VersionName, Xamarin.Essentials.DeviceInfo.Model, Xamarin.Essentials.DeviceInfo.VersionString);
            var connectionString = string.Format(ConnectionStringFormatBase, mountPoint, userAgentString, authSection);
            var connectionStringBinary = Encoding.ASCII.GetBytes(connectionString);
            socket.Send(connectionStringBinary);
        }

        /// <summary>
        /// Polls every 100 ms and returns with ConnectionTimeout after more than 15 s without data,
        /// or when IsWorking is cleared. More than one second after the last send it sends the GGA
        /// line.
        /// </summary>
        private void ReceiveCorrectionData(Socket socket) {
            var lastReceived = DateTime.Now;
            var lastGgaSend = DateTime.Now;
            while(true) {
                var available = socket.Available;
                if(available == 0) {
                    var diff = DateTime.Now - lastReceived;
                    if(DefaultConnectionTimeoutSecond < diff.TotalSeconds) {
                        ChangeStatus(ConnectionStatusEnum.ConnectionTimeout);
                        this.ErrorOccured?.Invoke(this, new ConnectionErrorEventArgs(ConnectionErrorEnum.ConnectionTimeout));
                        return;
                    }
                } else {
                    ChangeStatus(ConnectionStatusEnum.ReceivingData);
                    var buffer = new byte[available];
                    var count = socket.Receive(buffer, available, SocketFlags.None);
                    this.RtcmDecoder.AppendBinaryData(buffer, count);
                    while(this.RtcmDecoder.GetNextMessage() is RtcmMessage rtcmMessage) {
                        this.RtcmMessageHandler?.OnRtcmMessageReceived(rtcmMessage);
                    }
                    lastReceived = DateTime.Now;
                }
                var diffGgaSend = DateTime.Now - lastGgaSend;
                if(1 < diffGgaSend.TotalSeconds) {
                    if(this.SendGgaMessage) {
                        // With manual GGA only "\r\n" is sent. Send errors are swallowed so the
                        // stream keeps going; a broken link then ends through the silence timeout.
                        var bin = Encoding.ASCII.GetBytes((!this.UseManualGgaMessage ? this.LastGxggaMessage : string.Empty) + "\r\n");
                        try {
                            socket.Send(bin);
                        } catch(Exception) { }
                    }

                    lastGgaSend = DateTime.Now;
                }
                if(!this.IsWorking) {
                    socket.Disconnect(reuseSocket: false);
                    return;
                }
                Thread.Sleep(100);
            }
        }

        public int BasePort {
            get;
            set;
        }
        public string HokurenUserName {
            get;
            set;
        }
        public string HokurenPassword {
            get;
            set;
        }
        /// <summary>
        /// Host used for login, logout and data.
        /// </summary>
        public string HokurenHost = "www.rtk.hokuren.or.jp";

        /// <summary>
        /// Login block. Sets BasePort and returns true when login succeeded.
        /// </summary>
        public bool HokurenLogin() {
            // Port and credentials are copied at login, so logout and HokurenLoop use these values
            // even if the properties change later.
            BasePort = Port;
            HokurenUserName = UserName;
            HokurenPassword = Password;

            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    socket.Connect(HokurenHost, LoginPort);

                    var h = (!string.IsNullOrEmpty(HokurenUserName)) ? HokurenUserName : string.Empty;
                    var w = (!string.IsNullOrEmpty(HokurenPassword)) ? HokurenPassword : string.Empty;
                    // Sent as one ASCII string with no line ending, in the form
                    // "login,<user>,<password>,2A".
                    var ss = "login," + h + "," + w + ",2A";
                    var aa = Encoding.ASCII.GetBytes(ss);
                    socket.Send(aa);

                    // The reply is taken from a single Receive of up to 32 bytes and must be
                    // exactly "OK" for a successful login.
                    var recv_bytes = new byte[32];
                    var byteCount = socket.Receive(recv_bytes);
                    var str = Encoding.ASCII.GetString(recv_bytes, 0, byteCount);
                    Log.Debug("____Hokuren Login", str.ToString());
                    if(!"OK".Equals(str)) {
                        ChangeStatus(ConnectionStatusEnum.Unauthorized);
                    }
                    return "OK".Equals(str);
                } catch(Exception e) {
                    Log.Debug("____Error", e.Message);
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    return false;
                } finally {
                    // Runs on success and failure alike, so the login socket never stays open.
                    socket.Disconnect(false);
                }
            }
        }

        /// <summary>
        /// Sends "logout,&lt;user&gt;,dummy" and returns true only on an exact "OK" reply;
        /// ConnectionLoop ignores the result.
        /// </summary>
        public bool HokurenLogout() {
            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    socket.Connect(HokurenHost, LoginPort);

                    var h = (!string.IsNullOrEmpty(HokurenUserName)) ? HokurenUserName : string.Empty;
                    var ss = "logout," + h + ",dummy";
                    var aa = Encoding.ASCII.GetBytes(ss);
                    var c = socket.Send(aa);

                    var recv_bytes = new byte[32];
                    var byteCount = socket.Receive(recv_bytes);
                    var str = Encoding.ASCII.GetString(recv_bytes, 0, byteCount);
                    Log.Debug("____Hokuren Logout", str.ToString());
                    return "OK".Equals(str);
                } catch(Exception e) {
                    Log.Debug("____Error", e.Message);
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    return false;
                }finally {
                    socket.Disconnect(false);
                }
            }
        }
        /// <summary>
        /// Loop block. call after correct login.
        /// </summary>
        public void HokurenLoop() {
            // One data session on BasePort, ending on a stop, a timeout or an exception; after it
            // returns, ConnectionLoop sleeps and starts another.
            using(var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
                try {
                    ChangeStatus(ConnectionStatusEnum.ConnectionStarted);
                    socket.Connect(HokurenHost, BasePort);

                    var recv_bytes = new byte[1000];
                    var lastReceived = DateTime.Now;

                    var h = (!string.IsNullOrEmpty(HokurenUserName)) ? HokurenUserName : string.Empty;
                    // The literal "\\\\" is two backslash characters, so user "abc" and port 2101
                    // give "abc,2101" followed by two backslashes.
                    string str = h + "," + BasePort.ToString() + "\\\\";
                    var aa = Encoding.ASCII.GetBytes(str);
                    while(IsWorking) {
                        // The request is sent again before every Receive. A count of 0 is retried
                        // every 500 ms until ConnectionTimeoutSecond has passed since the last
                        // data.
                        var c = socket.Send(aa);
                        var byteCount = socket.Receive(recv_bytes);
                        if(byteCount <= 0) {
                            Thread.Sleep(500);
                            Log.Debug("____HokurenLoop", "Receive Nothing");
                            var diff0 = DateTime.Now - lastReceived;
                            if(ConnectionTimeoutSecond < diff0.TotalSeconds) {
                                ChangeStatus(ConnectionStatusEnum.ConnectionTimeout);
                                break;
                            } else {
                                continue;
                            }
                        }

                        ChangeStatus(ConnectionStatusEnum.ReceivingData);

                        // Only the bytes this Receive filled are passed on, since the buffer is
                        // reused between reads.
                        this.RtcmDecoder.AppendBinaryData(recv_bytes, byteCount);
                        while(this.RtcmDecoder.GetNextMessage() is RtcmMessage rtcmMessage) {
                            this.RtcmMessageHandler?.OnRtcmMessageReceived(rtcmMessage);
                            Log.Debug("____", "RTCM: " + rtcmMessage.MessageType.ToString() + " Length: " + rtcmMessage.RawDataLength.ToString());
                        }
                        lastReceived = DateTime.Now;
                    }
                    return;

                } catch(Exception e) {
                    Log.Debug("____Error", e.Message);
                    ChangeStatus(ConnectionStatusEnum.ConnectionError);
                    return;
                } finally {
                    socket.Disconnect(false);
                }

            }  //End using Socket
        }
        #endregion Methods
        #region embedded classes
        public class ConnectionStatusEventArgs : EventArgs {
            public ConnectionStatusEnum Status {
                get;
                private set;
            }
            public ConnectionStatusEventArgs(ConnectionStatusEnum status) {
                this.Status = status;
            }
        }

        public class ConnectionErrorEventArgs : EventArgs {
            public ConnectionErrorEnum Error {
                get;
                private set;
            }
            public ConnectionErrorEventArgs(ConnectionErrorEnum error) {
                this.Error = error;
            }
        }
        /// <summary>
        /// Shape of a source-table row; GetMountPointListRaw fills only MountPoint.
        /// </summary>
        public class SourceTableDataStreamElement {
            public string MountPoint {
                get;
                set;
            }
            public string Identifier {
                get;
                set;
            }
            public string Format {
                get;
                set;
            }
            public string FormatDetails {
                get;
                set;
            }
            public int Carrier {
                get;
                set;
            }
            public string NavSystem {
                get;
                set;
            }
            public string Network {
                get;
                set;
            }
            public string Country {
                get;
                set;
            }
            public double Latitude {
                get;
                set;
            }
            public double Longitude {
                get;
                set;
            }
            public int Nmea {
                get;
                set;
            }
            public int Solution {
                get;
                set;
            }

        }

        #endregion Embedded classes
        #region enum
        /// <summary>
        /// Values carried by StatusChanged; ConnectionStatus keeps the last one sent.
        /// </summary>
        public enum ConnectionStatusEnum {
            ConnectionStopped,
            ConnectionStarted,
            ConnectionError,
            ReceivingData,
            Unauthorized,
            MissingMountPoint,
            OfflineMountPoint,
            ConnectionTimeout,
            RetryTimesOver,
        }
        public enum ConnectionErrorEnum {
            NoMountPoint,
            GgaMessageIsNotAvailable,
            ServerDidNotRespond,
            ConnectionTimeout
        }
        public enum ConnectionProtocolEnum {
            None,
            TcpRaw,
            NtripV1,
            NtripV2,
            Hokuren
        }
        #endregion enum
        /// <summary>
        /// Called on the worker thread for each decoded message, in the order the decoder gives
        /// them.
        /// </summary>
        public interface IRtcmMessageHandler {
            void OnRtcmMessageReceived(RtcmMessage rtcmMessage);
        }
    }
}
