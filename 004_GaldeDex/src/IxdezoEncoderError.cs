namespace GaldeDex
{
    /// <summary>
    /// Encoder results as the library reports them. The values overlap other error enums but mean
    /// different things.
    /// </summary>
    public enum IxdezoEncoderError
    {
        Success = 0, // Операция прошла успешно
        EncoderNotFound = 1, // Кодировщик не найден
        CardNotFound = 2, // Карта не найдена
        WrongCard = 3, // Карта является чужой (другой отели)
        IncorrectCard = 4, // Карта не является карточкой системы Ixdezo
        IncorrectHotelKey = 5 // Попытка записать карте, у которой отличный от записанного на локе ключа отеля (т.е. карты, которая взята в другом отеле)
    }
}
