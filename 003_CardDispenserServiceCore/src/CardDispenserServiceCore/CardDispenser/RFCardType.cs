namespace CardDispenserServiceCore.CardDispenser
{
    /// <summary>
    /// Values are the device's card type codes.
    /// </summary>
    public enum RFCardType : byte
    {
        MifareS50 = 16, //mifare S50AD4 (EEPROM)
        MifareS70 = 17, //mifare S70AD4 (EEPROM)
        MifareUL = 18, //mifare UL (EEPROM)
        TypeA_CPU = 32, //CPU_TypeA
        TypeB_CPU = 48, //CPU_TypeB
        Unknown = 49 //Неизвестно
    }
}
