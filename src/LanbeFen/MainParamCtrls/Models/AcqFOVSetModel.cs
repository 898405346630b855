using LanbeFen.MainParamCtrls.ViewModels;

namespace LanbeFen.MainParamCtrls.Models
{
    /// <summary>
    /// The table plan that the side view draws: FOV count, their overlap and the scan direction.
    /// </summary>
    public class AcqFOVSetModel : BaseViewModel
    {
        private int fovOverLap;
        private int fovNum = 1;
        private int acqScanDirection;

        public int FovOverLap
        {
            get { return fovOverLap; }
            set { fovOverLap = value; OnPropertyChanged("FovOverLap"); }
        }

        public int FovNum
        {
            get { return fovNum; }
            set { fovNum = value; OnPropertyChanged("FovNum"); }
        }

        /// <summary>
        /// 0 scans with the table moving in.
        /// </summary>
        public int AcqScanDirection
        {
            get { return acqScanDirection; }
            set { acqScanDirection = value; OnPropertyChanged("AcqScanDirection"); }
        }
    }
}
