namespace Mellaza.Units
{
    /// <summary>
    /// The stages of recovery media creation, in the order they run.
    /// </summary>
    public enum PROGRESS_STAGE
    {
        WAITING_FOR_MEDIA,
        CREATE_ACTIVE_PARTITION,
        SPLIT_FILE,
        COPY_FILE,
        BURN_DISC,
        VERIFY_FILE,
        REMOVE_DRIVE_LETTER,
    }

    /// <summary>
    /// One progress report of a stage, passed as the UserState of ReportProgress.
    /// </summary>
    public class ProgressInfo
    {
        public PROGRESS_STAGE Stage;
        public int Percentage = 0;
        public bool HasError = false;

        public ProgressInfo(PROGRESS_STAGE stage)
        {
            Stage = stage;
        }
    }
}
