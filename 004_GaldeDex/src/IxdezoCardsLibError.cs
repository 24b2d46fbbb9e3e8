namespace GaldeDex
{
    /// <summary>
    /// Library-level result codes, separate from the encoder and device codes.
    /// </summary>
    public enum IxdezoCardsLibError : byte
    {
        Success = 0, // Завершено успешно
        IncorrectInputData = 1, // Неверные входные данные
        EncoderNotFound = 2, // Кодировщик не найден
        NoCard = 3, //Карта в зоне не найдена
        IncorrectCard = 4, // Карта не является ключом Ixdezo
    }
}
