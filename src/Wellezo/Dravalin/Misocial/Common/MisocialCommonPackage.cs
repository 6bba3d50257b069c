/*
 * Builds the common Misocial package by storing the settings and creating one LoginMonitor from
 * the services client and the track service, and exposes both through overriding properties. The
 * deprecated constructor drops the device info detector and passes everything else to the main
 * constructor. The monitor is only created here; it does not poll until something calls
 * BeginMonitoring with an auth flow.
 */
using System;

using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Dravalin.Misocial.Common
{
    public class MisocialCommonPackage : MisocialCommonPackageBase
    {
        //==============================
        // Fields
        //

        private MisocialCommonSettings settings;
        private LoginMonitorBase loginMonitor;


        //==============================
        // Constructors
        //

        [Obsolete("DeviceInfoDetector is no longer required or used, and is left in this deprecated constructor to maintain backward compatibility")]
        public MisocialCommonPackage(MisocialCommonSettings settings, IServicesCommonPackage servicesCommon, ITrackPackage track, PreferencesBase preferences, IDeviceInfoDetector deviceInfoDetector)
            : this(settings, servicesCommon, track, preferences)
        { }

        public MisocialCommonPackage(MisocialCommonSettings settings, IServicesCommonPackage servicesCommon, Wellezo.Dravalin.Services.Track.ITrackPackage track, PreferencesBase preferences)
        {
            this.settings = settings;
            // The monitor is built with the same settings instance this package returns, so its
            // polling interval and SKU version always match Settings.
            loginMonitor = new LoginMonitor(settings, servicesCommon.Client, track.Service, preferences);
        }


        //==================================
        // Properties
        //

        public override MisocialCommonSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The same monitor instance is returned on every read, so events subscribed through one
        /// reference fire for all callers.
        /// </summary>
        public override LoginMonitorBase LoginMonitor
        {
            get { return loginMonitor; }
        }


        //===========================
        // Methods
        //

        public override void Dispose()
        { }
    }
}
