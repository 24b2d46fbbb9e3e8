/*
 * Abstracts the message box that the settings view model uses to report registry errors.
 */
using System;
using CardDispenserServiceCore.CardDispenser;
using System.Windows;

namespace CardDispenserServiceSettings.ViewModel
{
    public interface IDialogsService
    {
        Boolean? ShowMessageBox(String header, String message);
    }
}
