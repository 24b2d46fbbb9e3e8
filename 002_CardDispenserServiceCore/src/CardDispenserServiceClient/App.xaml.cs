using System.Windows;

namespace CardDispenserServiceClient
{
    public partial class App : Application
    {
    }
}
