using System.Runtime.InteropServices;

namespace CardDispenserServiceCore.Networking
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order. The byte size of each bool depends on
    /// how the struct is marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SensorsInfo
    {
        public bool hasCardInRfPosition;                    // На первой позиции (к хосту, в окне считывания) есть карта
        public bool hasCardInICPosition;                    // На второй позиции (к посетителю) есть карта
        public bool hasCardInFrontHoldingPosition;          // На третьей позиции (к посетителю за окном диспенсера) есть карта
        public bool hasCardInCaptureBox;                    // В карточнике есть карта
        /// <summary>
        /// If this flag is false, the later flags are not determined.
        /// </summary>
        public bool hasCardInCardsBox;                      // В накопителе есть хоть одна карта (с этого пункта включительно начиная есть ли пустые слоты в накопителе не определяется)
        public bool hasInsufficientAmountInCardsBox;        // В накопителе мало карт для выдачи
    }
}
