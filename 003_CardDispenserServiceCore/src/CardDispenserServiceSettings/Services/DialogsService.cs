using System;
using System.Windows;
using CardDispenserServiceSettings.ViewModel;

namespace CardDispenserServiceSettings.Services
{
    /// <summary>
    /// Shows the view models' messages in WPF message boxes, with the header as the caption.
    /// </summary>
    public class DialogsService : IDialogsService
    {
        public Boolean? ShowMessageBox(String header, String message)
        {
            return MessageBox.Show(message, header) == MessageBoxResult.OK;
        }
    }
}
