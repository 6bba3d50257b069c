using System;
using System.Threading.Tasks;

using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Dravalin.Misocial.Common
{
    /// <summary>
    /// Polls the auth flow on a fixed interval, reconnecting dropped channels, and runs one-time
    /// tracking setup the first time a service session exists after monitoring begins.
    /// </summary>
    public class LoginMonitor : LoginMonitorBase
    {
        //
        // Constants
        //

        private const string InstallFlagKey = "dravalin.track.logInstallCallMade";


        //==============================
        // Fields
        //

        private readonly IServiceClient serviceClient;
        private readonly ITrackService trackService;
        private readonly PreferencesBase preferences;
        private readonly MisocialCommonSettings settings;
        private bool isRunning;
        private bool servicesAvailable;
        private IAuthFlow authFlow;
        /// <summary>
        /// Completed once services first become available; replaced on EndMonitoring so later
        /// waiters block until the next successful login.
        /// </summary>
        private TaskCompletionSource<bool> servicesReadyTaskSource;


        //==============================
        // Constructors
        //

        [Obsolete("DeviceInfoDetector is no longer required or used, and is left in this deprecated constructor to maintain backward compatibility")]
        public LoginMonitor(MisocialCommonSettings settings, IServiceClient serviceClient, ITrackService trackService, PreferencesBase preferences, IDeviceInfoDetector deviceInfoDetector)
            : this(settings, serviceClient, trackService, preferences)
        {
        }

        public LoginMonitor(MisocialCommonSettings settings, IServiceClient serviceClient, ITrackService trackService, PreferencesBase preferences)
        {
            this.serviceClient = serviceClient;
            this.settings = settings;
            this.trackService = trackService;
            this.preferences = preferences;

            // Created here so WaitForServices can be awaited before monitoring begins.
            servicesReadyTaskSource = new TaskCompletionSource<bool>();
        }


        //=========================
        // Events
        //

        public override event EventHandler LoginCompleted;
        public override event EventHandler ServicesAvailable;


        //===================================
        // Properties
        //

        public override IAuthFlow AuthFlow
        {
            get { return authFlow; }
        }


        // ====================================
        // Methods
        //

        public override void BeginMonitoring(IAuthFlow authFlow)
        {
            this.authFlow = authFlow;
            isRunning = true;

            // Starts the self-rescheduling loop; each pass schedules the next only while isRunning
            // stays true.
            MonitoringLoop();
        }

        public override void EndMonitoring()
        {
            // Calling EndMonitoring twice leaves the current task source intact instead of
            // replacing it again.
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            // Check must not run after this, since it dereferences AuthFlow without a null test.
            authFlow = null;

            // reset it so that a subsequently unlocked account can self-restore
            servicesAvailable = false;
            servicesReadyTaskSource = new TaskCompletionSource<bool>();
        }

        public override Task WaitForServices()
        {
            // Callers holding a task from before EndMonitoring keep the old source, which is never
            // completed afterwards.
            return servicesReadyTaskSource.Task;
        }

        public override Task Check()
        {
            // Since check is basically the body of our monitoring loop logic
            // and reconnect takes some time, we want to lock any additional check attempts until finished
            // This helps eliminate any re-entrant calls to check that may be triggered via the networking event system
            // this *should* help eliminate any exception related to double reading or lock setting
            return TaskUtil.RunExclusively(() =>
            {
                TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();
                IAuthFlow flow = AuthFlow;
                // When every channel is already logged in no reconnect runs, and the one-time
                // setup is attempted directly.
                if (!flow.AllLoggedIn)
                {
                    flow.ReconnectAll().Callback(reconnectAllTask =>
                    {
                        // LoginCompleted fires after each reconnect that ends with all channels
                        // in, so it can fire more than once.
                        if (flow.AllLoggedIn && LoginCompleted != null)
                        {
                            LoginCompleted(this, EventArgs.Empty);
                        }

                        InitializeServicesOnce();

                        // Completing here releases the exclusive lock taken by RunExclusively; it
                        // runs regardless of reconnect outcome.
                        src.SetResult(true);
                    });
                }
                else
                {
                    InitializeServicesOnce();
                    src.SetResult(true);
                }
                return src.Task;
            });
        }

        private void InitializeServicesOnce()
        {
            // One-time post-login initialization
            if (!servicesAvailable && serviceClient.Session != null)
            {
                servicesAvailable = true;

                Taxonomy taxonomy = new Taxonomy(settings.GameSkuVersion, DeviceInfo.OperatingSystem, DeviceInfo.DeviceModel);
                trackService.LogAssociate("device_session", DeviceInfo.DeviceUniqueIdentifier, taxonomy).IgnoreErrors();

                // The persisted flag makes the install event go out once per
                // preference store, not once per launch.
                int installCount = preferences.GetInt(InstallFlagKey, 0);
                if (installCount == 0)
                {
                    // The flag is written before the log call, so a failed install log
                    // is not retried.
                    preferences.SetInt(InstallFlagKey, 1);
                    trackService.LogInstall("direct").IgnoreErrors();
                }
                trackService.LogVisit(false, null, "direct").IgnoreErrors();

                // Guards against SetResult throwing when the source is already
                // completed.
                if (!servicesReadyTaskSource.Task.IsCompleted)
                {
                    servicesReadyTaskSource.SetResult(true);
                }

                if (ServicesAvailable != null)
                {
                    ServicesAvailable(this, EventArgs.Empty);
                }
            }
        }

        private void MonitoringLoop()
        {
            if (!isRunning)
            {
                return;
            }

            Check().Callback(checkTask =>
            {
                if (isRunning)
                {
                    // Interval is in seconds; the default 3f gives 3000 ms. Values above about
                    // 24.8 days overflow int.
                    int delayMs = (int)(settings.LoginMonitoringInterval * 1000.0f);
                    Task.Delay(delayMs).Callback(delayTask =>
                    {
                        // Recursion happens through a callback, not the stack, so the loop does
                        // not grow the call stack.
                        MonitoringLoop();
                    });
                }
            });
        }

        public override void Dispose()
        {
            // Stops future passes only; a Check already in flight still completes.
            isRunning = false;
        }
    }
}
