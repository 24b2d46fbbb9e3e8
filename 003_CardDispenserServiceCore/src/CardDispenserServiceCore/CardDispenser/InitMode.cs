namespace CardDispenserServiceCore.CardDispenser
{
    /// <summary>
    /// Byte values are command codes sent to the device.
    /// </summary>
    public enum InitMode : byte
    {
        /// <summary>Инициализация диспенсера с выдвижением карты впереди (в зоне считывания) или если карта была в зоне считывания - в зоне накопителя</summary>
        MoveCardToFrontHoldingPosition = 0x30,
        /// <summary>Инициализация диспенсера с втягиванием карты (при прежнем её нахождении в зоне считывания) в накопитель</summary>
        CaptureCardToCardBinBox = 0x31,
        /// <summary>Инициализация диспенсера без выдвижения карт и без обращения диспенсера к датчикам карт</summary>
        NotMovesCard = 0x33
    }
}
