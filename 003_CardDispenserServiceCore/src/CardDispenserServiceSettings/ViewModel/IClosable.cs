/*
 * Lets a view model close its window without referencing the window type; CloseWindowCmd calls it
 * on the command parameter.
 */
namespace CardDispenserServiceSettings.ViewModel
{
    public interface IClosable
    {
        void Close();
    }
}
