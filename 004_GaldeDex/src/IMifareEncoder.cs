namespace GaldeDex
{
    /// <summary>
    /// Интерфейс кодировщика карт, работающего на микроконтроллере AT90
    /// </summary>
    public interface IMifareEncoder
    {
        /// <summary>
        /// Размер памяти последней найденной карточки (в КБ)
        /// </summary>
        byte LastCardMemorySize { get; }
        /// <summary>
        /// Серийный номер последней найденной карточки
        /// </summary>
        uint LastCardSerial { get; }
        /// <summary>
        /// Тип последней найденной карточки
        /// </summary>
        uint LastCardTag { get; }

        /// <summary>
        /// Производит поиск и активацию карт в зоне работы кодировщика
        /// </summary>
        /// <param name="selectMode">Способ выбора карты при наличии нескольких в зоне работы кодировщика.
        /// Для функции записи карт должен использоваться режим All.
        /// Для функции чтения карты при наличии в зоне работы более одной карты и использовании режима All
        /// будет произведена операция чтения для каждой найденной карты</param>
        /// <returns>Код ошибки</returns>
        int FindCard(CardSelectMode selectMode = CardSelectMode.All);
        /// <summary>
        /// Выбрать сектор памяти и пройти аутентификацию с использованием ключа key.
        /// Перед выполнением любой операции с памятью карты необходимо выбрать сектор памяти и пройти аутентификацию с ключом,
        /// установленным для данного сектора
        /// </summary>
        /// <param name="sector">Номер сектора карты</param>
        /// <param name="key">6-ти байтный ключ</param>
        /// <param name="keyMode">Тип ключа</param>
        /// <returns>Код ошибки</returns>
        int AuthenticateSector(byte sector, byte[] key, KeyMode keyMode = KeyMode.KeyA0);
        /// <summary>
        /// Прочитать блок банных из текущего сектора карты
        /// </summary>
        /// <param name="address">Номер блока в секторе карты</param>
        /// <param name="data">Данные из блока (в случае успешной операции)</param>
        /// <returns>Код ошибки</returns>
        int ReadBlock(byte address, out byte[] data);
        /// <summary>
        /// Записать данные в блок банных текущего сектора карты
        /// </summary>
        /// <param name="address">Номер блока в секторе карты</param>
        /// <param name="data">16-ти байтный массив записываемых в блок данных</param>
        /// <returns>Код ошибки</returns>
        int WriteBlock(byte address, byte[] data);
        /// <summary>
        /// Сбрасывает состояние карт для смены активной карты
        /// </summary>
        /// <returns>Код ошибки</returns>
        int HaltCard();
        /// <summary>
        /// Озвучить звуковой сигнал кодировщиком
        /// </summary>
        /// <param name="duration">Длительность сигнала в 10 мс</param>
        /// <returns>Код ошибки</returns>
        int Beep(int duration = 10);
    }
}
