using System;
using GaldeDex;
using Xunit;

namespace Security.Tests
{
    public class CardsIssuerTests
    {
        [Fact]
        public void GuestCardIsIssuedOnlyWithValidValues()
        {
            var from = new DateTime(2026, 12, 14, 12, 0, 0);
            Assert.Equal(IxdezoCardsLibError.Success, D3EncoderCardsIssuer.GuestCard(123456, 654321, from, from.AddDays(2),
                2, true, new short[] { 305 }, new byte[] { 1, 2 }, new byte[] { 1, 8 }, cannot_open_deadbolt: true));
            // The card number 99999 has only five digits, below CardNumber's six-digit range, so
            // nothing is issued.
            Assert.Equal(IxdezoCardsLibError.IncorrectInputData, D3EncoderCardsIssuer.GuestCard(123456, 99999, from, from.AddDays(2),
                2, false, new short[] { 305 }));
        }
    }
}
