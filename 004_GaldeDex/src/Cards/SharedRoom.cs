namespace GaldeDex.Cards
{
    /// <summary>
    /// Room numbering 1 to 8. The card stores these values plus 3.
    /// </summary>
    public enum SharedRoom : byte
    {
        MeetingRoom = 1, // Конференц - зал
        SharedRoom1 = 2, // Общая комната №1
        SharedRoom2 = 3, // Общая комната №2
        SharedRoom3 = 4, // Общая комната №3
        SharedRoom4 = 5, // Общая комната №4
        SharedRoom5 = 6, // Общая комната №5
        SharedRoom6 = 7, // Общая комната №6
        Safe = 8, // Сейф
    }
}
