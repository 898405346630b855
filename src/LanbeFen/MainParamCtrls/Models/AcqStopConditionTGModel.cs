namespace LanbeFen.MainParamCtrls.Models
{
    /// <summary>
    /// Stop conditions of a gated tomo scan: the static conditions, with the tomo stop mode and
    /// the number of rotations.
    /// </summary>
    public class AcqStopConditionTGModel : AcqStopConditionGeneralModel
    {
        public enum TOMOStopMode
        {
            IsContinuation
        }

        private TOMOStopMode stopMode;
        private int rotations = 1;

        public TOMOStopMode StopMode
        {
            get { return stopMode; }
            set { stopMode = value; OnPropertyChanged("StopMode"); }
        }

        public int Rotations
        {
            get { return rotations; }
            set { rotations = value; OnPropertyChanged("Rotations"); }
        }
    }
}
