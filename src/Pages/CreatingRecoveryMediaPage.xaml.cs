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
    public partial class CreatingRecoveryMediaPage : UserControl
    {
        public enum E_Status { IDLE, BUSY }

        public EventHandler HomeButtonEvent = null;
        public EventHandler CancelButtonEvent = null;
        public EventHandler _PostCompleteEvent = null;
        public EventHandler WaitForDiscEvent = null;

        /// <summary>
        /// BUSY while a creation worker runs; Window1 refuses to close then.
        /// </summary>
        public E_Status Status = E_Status.IDLE;

        /// <summary>
        /// The bare drive letter of the media, "" until a resumed set has its disc.
        /// </summary>
        private string _driveLetter;
        private RecoveryMediaRequirement _requirement;

        /// <summary>
        /// The disc being created, or the one waited for (1-based).
        /// </summary>
        private int _pieceNumber;
        private bool _isWaitingDisc = false;

        /// <summary>
        /// The stages shown, in the order they run: row i shows _stages[i], and
        /// _failureIds[i] is the string that tells that stage failed.
        /// </summary>
        private PROGRESS_STAGE[] _stages;
        private int[] _failureIds;
        private ProgressBar[] _stageBars;
        private TextBlock[] _stageStates;

        /// <summary>
        /// The stage reported last: a report without a ProgressInfo is its progress.
        /// </summary>
        private PROGRESS_STAGE _currentStage;
        private int _failureId = 633;

        public CreatingRecoveryMediaPage(string driveLetter, RecoveryMediaRequirement requirement, int startNumber)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  CreatingRecoveryMediaPage - Start"));
            InitializeComponent();

            _driveLetter = driveLetter;
            _requirement = requirement;
            _pieceNumber = startNumber;

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(601);
            _CancelButton.Content = TranslationManager.GetString(612);
            _HomeButton.IsEnabled = false;
            _CancelButton.IsEnabled = false;

            int[] nameIds;
            if (requirement.MediaType == RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE)
            {
                _stages = new PROGRESS_STAGE[] { PROGRESS_STAGE.CREATE_ACTIVE_PARTITION, PROGRESS_STAGE.COPY_FILE, PROGRESS_STAGE.VERIFY_FILE, PROGRESS_STAGE.REMOVE_DRIVE_LETTER };
                nameIds = new int[] { 620, 621, 622, 624 };
                _failureIds = new int[] { 626, 627, 628, 629 };
            }
            else
            {
                _stages = new PROGRESS_STAGE[] { PROGRESS_STAGE.WAITING_FOR_MEDIA, PROGRESS_STAGE.SPLIT_FILE, PROGRESS_STAGE.BURN_DISC, PROGRESS_STAGE.VERIFY_FILE };
                nameIds = new int[] { 617, 618, 619, 622 };
                _failureIds = new int[] { 633, 631, 632, 628 };
            }

            TextBlock[] stageNames = new TextBlock[] { _Stage0Name, _Stage1Name, _Stage2Name, _Stage3Name };
            _stageBars = new ProgressBar[] { _Stage0Bar, _Stage1Bar, _Stage2Bar, _Stage3Bar };
            _stageStates = new TextBlock[] { _Stage0State, _Stage1State, _Stage2State, _Stage3State };
            for (int i = 0; i < _stages.Length; i++)
            {
                stageNames[i].Text = TranslationManager.GetString(nameIds[i]);
            }
            _currentStage = _stages[0];

            // A resumed set starts by waiting for disc startNumber. Window1 has already opened
            // media detection, and a disc may arrive before Loaded.
            if (driveLetter == "")
            {
                ShowDiscRequest();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_requirement.MediaType == RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE)
            {
                _Message.Text = TranslationManager.GetString(613).Replace("00", _driveLetter);
                RunWorker(new DoWorkEventHandler(Director.Worker_CreateRecoveryFlashDrive), _driveLetter);
            }
            else if (_driveLetter != "")
            {
                StartDisc();
            }
        }

        /// <summary>
        /// Called back by Window1 once it has reopened media detection: asks for disc
        /// _pieceNumber of the set.
        /// </summary>
        public void WaitForMedia(object obj, EventArgs args)
        {
            ShowDiscRequest();
        }

        /// <summary>
        /// obj is the list Window1 builds: the bare drive letter, its DriveType and the DISC_TYPE.
        /// While the page waits for a disc, one of the set's type starts that disc in its drive;
        /// any other is refused and ejected, and the page waits again.
        /// </summary>
        public void MediaArriveEvent(object obj, EventArgs args)
        {
            if (!_isWaitingDisc)
            {
                return;
            }

            List<object> media = (List<object>)obj;
            string driveLetter = (string)media[0];
            DriveType driveType = (DriveType)media[1];
            DISC_TYPE discType = (DISC_TYPE)media[2];
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  CreatingRecoveryMediaPage - Media arrives: {0}, {1}, {2}", driveLetter, driveType, discType));

            if (RequestMediaPage.GetMediaType(driveType, discType) != _requirement.MediaType)
            {
                MessageBox.Show(Application.Current.MainWindow, TranslationManager.GetString(616).Replace("00", GetTypeName()));

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(Director.Worker_EjectODD);
                worker.RunWorkerAsync(driveLetter);

                if (WaitForDiscEvent != null)
                {
                    Dispatcher.BeginInvoke(WaitForDiscEvent, new object[2]);
                }
                return;
            }

            _driveLetter = driveLetter;
            StartDisc();
        }

        private string GetTypeName()
        {
            switch (_requirement.MediaType)
            {
                case RecoveryMediaRequirement.MEDIA_TYPE.DVD:
                    return TranslationManager.GetString(608);

                case RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL:
                    return TranslationManager.GetString(610);

                case RecoveryMediaRequirement.MEDIA_TYPE.BD:
                    return TranslationManager.GetString(640);

                default:
                    return "";
            }
        }

        /// <summary>
        /// Asks for disc _pieceNumber. Nothing runs meanwhile, so the user may leave and resume the
        /// set later from the menu.
        /// </summary>
        private void ShowDiscRequest()
        {
            _isWaitingDisc = true;
            _Message.Text = TranslationManager.GetString(615)
                .Replace("02", GetTypeName())
                .Replace("01", _requirement.MediaCount.ToString())
                .Replace("00", _pieceNumber.ToString());
            ClearStages();
            _HomeButton.IsEnabled = true;
            _CancelButton.IsEnabled = true;
        }

        /// <summary>
        /// Runs Director.Worker_CreateRecoveryDisk for disc _pieceNumber in _driveLetter.
        /// </summary>
        private void StartDisc()
        {
            _isWaitingDisc = false;
            _Message.Text = TranslationManager.GetString(614)
                .Replace("01", _requirement.MediaCount.ToString())
                .Replace("00", _pieceNumber.ToString());
            ClearStages();
            ShowProgress(PROGRESS_STAGE.WAITING_FOR_MEDIA, 100);

            List<object> argList = new List<object>();
            argList.Add(_pieceNumber);
            argList.Add(_requirement);
            argList.Add(_driveLetter);
            RunWorker(new DoWorkEventHandler(Director.Worker_CreateRecoveryDisk), argList);
        }

        private void RunWorker(DoWorkEventHandler work, object argument)
        {
            Status = E_Status.BUSY;
            _HomeButton.IsEnabled = false;
            _CancelButton.IsEnabled = false;
            _failureId = 633;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += work;
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            worker.WorkerReportsProgress = true;
            worker.RunWorkerAsync(argument);
        }

        private void ClearStages()
        {
            for (int i = 0; i < _stages.Length; i++)
            {
                _stageBars[i].Value = 0;
                _stageStates[i].Text = "";
            }
        }

        /// <summary>
        /// Sets a stage's percentage; the stages before it have finished.
        /// </summary>
        private void ShowProgress(PROGRESS_STAGE stage, int percentage)
        {
            int index = Array.IndexOf(_stages, stage);
            for (int i = 0; i <= index; i++)
            {
                _stageBars[i].Value = (i == index) ? percentage : 100;
                // The bar keeps the value within 0-100.
                _stageStates[i].Text = string.Format("{0}%", (int)_stageBars[i].Value);
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressInfo info = e.UserState as ProgressInfo;
            if (info == null)
            {
                // The burning library's percentage, or -1 from a splitting failure that its own
                // error report follows.
                if (e.ProgressPercentage >= 0)
                {
                    ShowProgress(_currentStage, e.ProgressPercentage);
                }
                return;
            }

            _currentStage = info.Stage;
            int index = Array.IndexOf(_stages, info.Stage);
            if (info.HasError)
            {
                LogManager.LogMsg(LogManager.E_LEVEL.CRITICAL, string.Format("  CreatingRecoveryMediaPage - {0} fails", info.Stage));
                _stageStates[index].Text = TranslationManager.GetString(625);
                _failureId = _failureIds[index];
            }
            else
            {
                ShowProgress(info.Stage, info.Percentage);
            }
        }

        /// <summary>
        /// After a disc that leaves more of the set, asks Window1 to wait for the next one; after
        /// the USB flash drive or the last disc, posts the completion message. On a failure the
        /// saved status stays as the worker left it, so a disc set can be resumed from the menu.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Status = E_Status.IDLE;

            if (e.Error != null)
            {
                LogManager.LogException("CreatingRecoveryMediaPage.Worker_RunWorkerCompleted", e.Error);
            }

            // The USB flash drive worker gives a bool, the disc worker an E_REPORT.
            bool isSuccess = e.Error == null && (true.Equals(e.Result) || Director.E_REPORT.SUCCESS.Equals(e.Result));
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, string.Format("  CreatingRecoveryMediaPage - {0} {1} of {2}: {3}", _requirement.MediaType, _pieceNumber, _requirement.MediaCount, isSuccess));
            if (!isSuccess)
            {
                _Message.Text = TranslationManager.GetString(_failureId);
                _HomeButton.IsEnabled = true;
                _CancelButton.IsEnabled = true;
                return;
            }

            if (_requirement.MediaType != RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE &&
                _pieceNumber < _requirement.MediaCount)
            {
                _pieceNumber++;
                if (WaitForDiscEvent != null)
                {
                    Dispatcher.BeginInvoke(WaitForDiscEvent, new object[2]);
                }
                return;
            }

            string msg = TranslationManager.GetString(635);
            if (_requirement.MediaType == RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE)
            {
                msg = TranslationManager.GetString(634);
            }
            _Message.Text = msg;
            _HomeButton.IsEnabled = true;
            if (_PostCompleteEvent != null)
            {
                Dispatcher.BeginInvoke(_PostCompleteEvent, new object[] { msg, null });
            }
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (HomeButtonEvent != null)
            {
                Dispatcher.BeginInvoke(HomeButtonEvent, new object[2]);
            }
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelButtonEvent != null)
            {
                Dispatcher.BeginInvoke(CancelButtonEvent, new object[2]);
            }
        }
    }
}
