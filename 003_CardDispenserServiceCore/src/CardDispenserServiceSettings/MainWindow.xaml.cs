using System.Windows;
using CardDispenserServiceSettings.ViewModel;

namespace CardDispenserServiceSettings
{
    public partial class MainWindow : Window, IClosable
    {
        public MainWindow()
        {
            InitializeComponent();
            // The settings are loaded when the window opens; without them it closes.
            Loaded += (sender, e) =>
            {
                if (!((MainWindowViewModel)DataContext).LoadSettings())
                    Close();
            };
        }
    }
}
