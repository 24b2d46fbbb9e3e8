using System;
using System.Collections;
using System.Linq;
using GaldeDex;
using GaldeDex.Cards;
using GaldeDex.MifareEncoder;
using GaldeDex.Utils;

namespace GaldeDexExample
{
    /// <summary>
    /// Reads the card on the desk encoder (over USB) and prints what it is, or with
    /// "issue HOTEL_KEY CARD_NUMBER BUILDING ROOM FROM TO" issues a guest card through the native
    /// card library.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 7 && args[0] == "issue")
            {
                // BUILDING is parsed as a byte and ROOM as a single short, so one room is issued.
                // A malformed number or date throws FormatException before anything is issued.
                var issued = D3EncoderCardsIssuer.GuestCard(int.Parse(args[1]), int.Parse(args[2]),
                    DateTime.Parse(args[5]), DateTime.Parse(args[6]), byte.Parse(args[3]), false,
                    new[] { short.Parse(args[4]) });
                Console.WriteLine($"Result: {issued}");
                return issued == IxdezoCardsLibError.Success ? 0 : 1;
            }
            using (var encoder = new IxdezoEncoder(new D3CardEncoder()))
            {
                IxdezoCard card = null;
                var result = encoder.InitializeUsb();
                if (result == IxdezoEncoderError.Success)
                    result = encoder.ReadCard(out card);
                Console.WriteLine($"Result: {result}");
                // When InitializeUsb or ReadCard fails, card stays null and the exit code reports
                // the failure. A successful read that yields no card exits with 0.
                if (card == null)
                    return result == IxdezoEncoderError.Success ? 0 : 1;

                Console.WriteLine($"Kind: {CardsUtils.CardTypeToString(card.Type)} ({card.GetType().Name})");
                // Opens is left out here and printed one opening per line below.
                foreach (var property in card.GetType().GetProperties().Where(p => p.Name != "Opens"))
                {
                    var value = property.GetValue(card);
                    // A string is also IEnumerable (of chars), so it is excluded to print whole.
                    if (value is IEnumerable values && !(value is string))
                        value = string.Join(", ", values.Cast<object>());
                    Console.WriteLine($"{property.Name}: {value}");
                }
                if (card is DataCard dataCard)
                    foreach (var opening in dataCard.Opens)
                        Console.WriteLine($"Opening: {opening.time} {opening.cardType} {opening.cardNumber}");
                return 0;
            }
        }
    }
}
