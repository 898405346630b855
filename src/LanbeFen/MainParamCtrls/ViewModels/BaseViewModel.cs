using System.ComponentModel;

namespace LanbeFen.MainParamCtrls.ViewModels
{
    /// <summary>
    /// Base of the parameter view models: raises PropertyChanged for the bound views.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
