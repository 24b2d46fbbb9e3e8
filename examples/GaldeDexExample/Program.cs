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
    /// Reads the card on the desk encoder (over USB) and prints what it is.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            using (var encoder = new IxdezoEncoder(new D3CardEncoder()))
            {
                IxdezoCard card = null;
                var result = encoder.InitializeUsb();
                if (result == IxdezoEncoderError.Success)
                    result = encoder.ReadCard(out card);
                Console.WriteLine($"Result: {result}");
                if (card == null)
                    return result == IxdezoEncoderError.Success ? 0 : 1;

                Console.WriteLine($"Kind: {CardsUtils.CardTypeToString(card.Type)} ({card.GetType().Name})");
                foreach (var property in card.GetType().GetProperties().Where(p => p.Name != "Opens"))
                {
                    var value = property.GetValue(card);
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
