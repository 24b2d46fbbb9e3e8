namespace CardDispenserServiceCore.Networking
{
    /// <summary>
    /// Result codes the service returns to a client.
    /// </summary>
    public enum ServiceResult
    {
        Success = 0, // Доброе дело сделано
        IncorrectInput = 1, // Неправильная структура запроса
        IncorrectParameter = 2, // Один из параметров неправильный
        DispenserNotFound = 3, // Диспенсер не найден
        NoCardInRfPosition = 4, // Нет карты в слоте чтения
        IncorrectCard = 5, // Плохая карта в слоте чтения
        EncoderError = 6 // Не получилось записать карту
    }
}
