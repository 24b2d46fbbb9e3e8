using System.Windows;

namespace CardDispenserServiceSettings
{
    public partial class App : Application
    {
    }
}
