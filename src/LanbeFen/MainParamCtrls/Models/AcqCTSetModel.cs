using System;
using LanbeFen.MainParamCtrls.ViewModels;

namespace LanbeFen.MainParamCtrls.Models
{
    /// <summary>
    /// The hybrid scan settings: whether CT runs, and whether the CT or the NM image places it.
    /// </summary>
    public class AcqCTSetModel : BaseViewModel
    {
        private bool ctEnable;
        private bool ctLocationModel;
        private bool nmLocationModel;

        /// <summary>
        /// Runs after CTEnable changes.
        /// </summary>
        public Action CTControlChanged;

        /// <summary>
        /// Runs after CTLocationModel or NMLocationModel changes.
        /// </summary>
        public Action ProtocolChanged;

        public bool CTEnable
        {
            get { return ctEnable; }
            set { ctEnable = value; OnPropertyChanged("CTEnable"); CTControlChanged?.Invoke(); }
        }

        public bool CTLocationModel
        {
            get { return ctLocationModel; }
            set { ctLocationModel = value; OnPropertyChanged("CTLocationModel"); ProtocolChanged?.Invoke(); }
        }

        public bool NMLocationModel
        {
            get { return nmLocationModel; }
            set { nmLocationModel = value; OnPropertyChanged("NMLocationModel"); ProtocolChanged?.Invoke(); }
        }
    }
}
