using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BurnLibrary.Info;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RequestMediaPage : UserControl
    {
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _CancelInsertedMediaEvent = null;
        public EventHandler _ContinueWithInsertedMediaEvent = null;

        /// <summary>
        /// What each media type needs, from Director.Worker_GetRecoveryMediaRequirement; null until
        /// that worker has finished (or when it gave nothing).
        /// </summary>
        private List<RecoveryMediaRequirement> _requirements = null;

        /// <summary>
        /// The media inserted: its bare drive letter ("" while there is none) and the media type it
        /// counts as.
        /// </summary>
        private string _mediaDrive = "";
        private RecoveryMediaRequirement.MEDIA_TYPE _mediaType = RecoveryMediaRequirement.MEDIA_TYPE.UNKNOWN;

        public RequestMediaPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  RequestMediaPage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(601);
            _Para01.Text = TranslationManager.GetString(605);
            _UsbName.Text = TranslationManager.GetString(606);
            _DvdName.Text = TranslationManager.GetString(608);
            _DvdDlName.Text = TranslationManager.GetString(610);
            _BdName.Text = TranslationManager.GetString(640);
            _CancelButton.Content = TranslationManager.GetString(612);
            _continueButton.Content = TranslationManager.GetString(604);

            // Continue stays disabled until media has arrived that a requirement fits.
            _continueButton.IsEnabled = false;
        }

        /// <summary>
        /// The media type that media counts as: a removable drive is a USB flash drive, and a
        /// write-once disc gives the type of its layers; any other media is UNKNOWN.
        /// </summary>
        internal static RecoveryMediaRequirement.MEDIA_TYPE GetMediaType(DriveType driveType, DISC_TYPE discType)
        {
            if (driveType == DriveType.Removable)
            {
                return RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE;
            }

            switch (discType)
            {
                case DISC_TYPE.DVD_PLUS_R:
                case DISC_TYPE.DVD_MINUS_R:
                    return RecoveryMediaRequirement.MEDIA_TYPE.DVD;

                case DISC_TYPE.DVD_PLUS_R_DL:
                case DISC_TYPE.DVD_MINUS_R_DL:
                    return RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL;

                case DISC_TYPE.BD:
                    return RecoveryMediaRequirement.MEDIA_TYPE.BD;

                default:
                    return RecoveryMediaRequirement.MEDIA_TYPE.UNKNOWN;
            }
        }

        /// <summary>
        /// The requirement that fits the media inserted, or null while there is no media, no
        /// requirement list yet, or no requirement of its type.
        /// </summary>
        private RecoveryMediaRequirement GetRequirement()
        {
            if (_mediaDrive == "" || _requirements == null)
            {
                return null;
            }

            return _requirements.Find(r => r.MediaType == _mediaType);
        }

        /// <summary>
        /// obj is the list Window1 builds: the bare drive letter, its DriveType and the DISC_TYPE.
        /// The media is kept and shown; Continue is enabled once a requirement fits it, here or
        /// when the requirement list arrives.
        /// </summary>
        public void MediaArriveEvent(object obj, EventArgs args)
        {
            List<object> media = (List<object>)obj;
            DriveType driveType = (DriveType)media[1];
            DISC_TYPE discType = (DISC_TYPE)media[2];
            _mediaDrive = (string)media[0];
            _mediaType = GetMediaType(driveType, discType);
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  RequestMediaPage - Media arrives: {0}, {1}, {2} ({3})", _mediaDrive, driveType, discType, _mediaType));

            string typeName = BurnLibrary.Info.DiscInfo.GetDiscTypeName(discType);
            if (driveType == DriveType.Removable)
            {
                typeName = TranslationManager.GetString(606);
            }
            _MediaText.Text = TranslationManager.GetString(611).Replace("00", string.Format("{0}: {1}", _mediaDrive, typeName));
            _continueButton.IsEnabled = GetRequirement() != null;
        }

        /// <summary>
        /// Forgets the media kept when its drive is gone, or when it is an optical drive that is no
        /// longer ready (the disc was taken out).
        /// </summary>
        public void DeviceChanged()
        {
            if (_mediaDrive == "")
            {
                return;
            }

            DriveInfo drive = new DriveInfo(_mediaDrive);
            if (drive.DriveType == DriveType.NoRootDirectory ||
                (drive.DriveType == DriveType.CDRom && !drive.IsReady))
            {
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  RequestMediaPage - Media {0} is gone", _mediaDrive));
                ForgetMedia();
            }
        }

        private void ForgetMedia()
        {
            _mediaDrive = "";
            _mediaType = RecoveryMediaRequirement.MEDIA_TYPE.UNKNOWN;
            _MediaText.Text = "";
            _continueButton.IsEnabled = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Director.Worker_GetRecoveryMediaRequirement);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RequirementWorker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Shows what each media type needs: a USB flash drive, or the number of discs of a type.
        /// </summary>
        private void RequirementWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _requirements = e.Result as List<RecoveryMediaRequirement>;
            if (_requirements == null)
            {
                LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  RequestMediaPage - No recovery media requirement"));
                return;
            }

            foreach (RecoveryMediaRequirement requirement in _requirements)
            {
                string discsNeeded = TranslationManager.GetString(609).Replace("00", requirement.MediaCount.ToString());
                switch (requirement.MediaType)
                {
                    case RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE:
                        _UsbNeeds.Text = TranslationManager.GetString(607);
                        break;

                    case RecoveryMediaRequirement.MEDIA_TYPE.DVD:
                        _DvdNeeds.Text = discsNeeded;
                        break;

                    case RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL:
                        _DvdDlNeeds.Text = discsNeeded;
                        break;

                    case RecoveryMediaRequirement.MEDIA_TYPE.BD:
                        _BdNeeds.Text = discsNeeded;
                        break;
                }
            }

            // Media may have arrived before the list did.
            _continueButton.IsEnabled = GetRequirement() != null;
        }

        private void _continueButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ContinueWithInsertedMediaEvent != null)
            {
                // Window1 reads the bare drive letter first, then the requirement.
                List<object> argList = new List<object>();
                argList.Add(_mediaDrive);
                argList.Add(GetRequirement());
                Dispatcher.BeginInvoke(_ContinueWithInsertedMediaEvent, new object[] { argList, null });
            }
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ForgetMedia();
            if (_CancelInsertedMediaEvent != null)
            {
                Dispatcher.BeginInvoke(_CancelInsertedMediaEvent, new object[2]);
            }
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_HomeButtonEvent != null)
            {
                Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
        }
    }
}
