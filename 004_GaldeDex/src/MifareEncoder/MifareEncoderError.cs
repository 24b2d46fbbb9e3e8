namespace GaldeDex.MifareEncoder
{
    /// <summary>
    /// Коды ошибок, возвращаемых кодировщиком Mifare
    /// </summary>
    public enum MifareEncoderError
    {
        /// <summary>
        /// This is the smaller set returned by IMifareCardEncoder. Device codes must be mapped onto
        /// it.
        /// </summary>
        Success = 0, // Операция прошла успешно
        EncoderNotFound = 1, // Кодировщик не найден
        OpenPortError = 2, // Не удалось открыть COM порт
        ClosePortError = 3, // Не удалось закрыть COM порт
        PortIsBusy = 4, // COM порт занят
        /// <summary>
        /// Covers both an empty field and a card that could not be selected.
        /// </summary>
        NoOrIncorrectCard = 5, // Карта в зоне не найдена
        AuthenticationError = 6, // Неверный пароль
        CardReadError = 7, // Не удалось прочитать карту
        CardWriteError = 8, // Не удалось записать карту
        CardIncrementError = 9, // Неверное значение операции инкремента сектора памяти
        CardDecrementError = 10, // Неверное значение операции декремента сектора памяти
    }
}
