using GalaSoft.MvvmLight;

namespace CardDispenserServiceSettings.ViewModel
{
    /// <summary>
    /// Registered and exposed by ViewModelLocator; the window binds to MainWindowViewModel.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
    }
}
