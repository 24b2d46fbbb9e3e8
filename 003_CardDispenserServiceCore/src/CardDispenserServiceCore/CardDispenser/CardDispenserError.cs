namespace CardDispenserServiceCore.CardDispenser
{
    /// <summary>
    /// Overall result code for a dispenser operation.
    /// </summary>
    public enum CardDispenserError
    {
        Success = 0, // Всё ОК
        Error = 1 // Ошибка =((
    }
}
