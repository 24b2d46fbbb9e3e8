/*
 * Sets up the SimpleIoc container as the service locator, registers one shared DialogsService
 * instance as IDialogsService, then registers both view models. By default SimpleIoc returns one
 * cached instance per type, so each read of Main or MainWindowViewModel returns the same object,
 * and its constructor receives the registered dialogs service.
 */
using CardDispenserServiceSettings.Services;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace CardDispenserServiceSettings.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            {
                ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

                var dialogsService = new DialogsService();
                SimpleIoc.Default.Register<IDialogsService>(() => dialogsService);
            }

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<MainWindowViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public MainWindowViewModel MainWindowViewModel => ServiceLocator.Current.GetInstance<MainWindowViewModel>();

        public static void Cleanup()
        {
        }
    }
}
