using System;
using System.IO;
using System.Linq;
using GaldeDex;
using GaldeDex.Cards;
using GaldeDex.MifareEncoder;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// GaldeDex's D3CardEncoder and IxdezoEncoder over the dcrf32 stand-in, on card images written
    /// here. Hotel key 123456 and card number 100001 throughout.
    /// </summary>
    public class EncoderTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file that WriteCard overwrites in each test.
        /// </summary>
        readonly string _cardPath = Path.GetTempFileName();
        readonly IxdezoEncoder _encoder = new IxdezoEncoder(new D3CardEncoder());

        public EncoderTests()
        {
            // D3_CARD names the file that plays the card on the encoder, so every test reads the
            // image it wrote.
            Environment.SetEnvironmentVariable("D3_CARD", _cardPath);
            Assert.Equal(IxdezoEncoderError.Success, _encoder.InitializeUsb());
        }

        public void Dispose()
        {
            _encoder.Dispose();
            File.Delete(_cardPath);
        }

        /// <summary>
        /// Writes a card whose sector 12 holds the blocks given in hex (block 48 first, each padded
        /// with zero bytes); every sector opens with key A 00 00 00 00 00 00.
        /// </summary>
        static byte[] WriteCard(string path, int size, params string[] blocks)
        {
            // A 1024-byte image is 64 blocks of 16 bytes. Sector 12 is blocks 48 to 51, so block i
            // lands at byte (48 + i) * 16. For example, the second string goes to byte 784.
            // Unwritten bytes stay zero, which leaves every trailer's key A at zero.
            var image = new byte[size];
            for (var i = 0; i < blocks.Length; i++)
                Hex(blocks[i]).CopyTo(image, (48 + i) * 16);
            File.WriteAllBytes(path, image);
            return image;
        }

        static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            // Spaces are stripped first, so grouping is free and constants can be joined without
            // separators. An odd trailing digit is dropped, and a non-hex pair throws
            // FormatException.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>
        /// These are concatenated straight onto other hex; Hex ignores the spacing.
        /// </summary>
        const string SettingsTime = "15 30 14 13 12 00 26";
        const string Dates = "00 00 12 01 09 26 00 00 12 31 12 26";
        const string Windows = "00 08 00 12 00 13 00 18 00 00 00 00";

        /// <summary>
        /// Each row gives blocks 48, 49 and 50 in order. Byte 3 of block 48 is the type IxdezoCard
        /// reads. Rows sharing a type byte, such as the six 0A rows, differ only in later bytes,
        /// which select the class.
        /// </summary>
        [Theory]
        [InlineData(typeof(RoomCard), "123456 0A 01 02 03 05" + SettingsTime + "00", "100001")]
        [InlineData(typeof(GateCard), "123456 0A 02 00 00 00" + SettingsTime + "01", "100001")]
        [InlineData(typeof(BuildingCard), "123456 0A 02 05 00 00" + SettingsTime + "02", "100001")]
        [InlineData(typeof(FloorCard), "123456 0A 02 05 07 00" + SettingsTime + "03", "100001")]
        [InlineData(typeof(SharedRoomCard), "123456 0A 04 06 00 00" + SettingsTime + "00", "100001")]
        [InlineData(typeof(GroupCard), "123456 0A 08 05 00 00" + SettingsTime + "09", "100001")]
        [InlineData(typeof(TimeCard), "123456 0B 15 30 14 13 12 00 26 00 100001 00")]
        [InlineData(typeof(BuildingsCard), "123456 0E 00 01 05 01 00 100001 000000 00", Dates)]
        [InlineData(typeof(FloorsCard), "123456 0E 00 02 03 00 00 100001 000000 00", Windows + "03", "01")]
        [InlineData(typeof(GroupsCard), "123456 0E 00 04 00 00 00 100001 000000 00", Windows + "04", "03 07")]
        [InlineData(typeof(MaintenanceCard), "123456 0E 00 08 02 03 05 100001 000000 00", Dates + "0A")]
        [InlineData(typeof(EmergencyCard), "123456 0C 100001 01 01", "00 00 00 00 00 00 00 00 00 00 00 00 00 03")]
        [InlineData(typeof(BlockingCard), "123456 0C 100001 02")]
        [InlineData(typeof(MasterCard), "123456 0C 100001 04 02 00 00 00 00 00 00 01", "", "00 00 00 00 00 00 00 00 01")]
        public void EachCardKindIsReadByItsLayout(Type kind, params string[] blocks)
        {
            WriteCard(_cardPath, 1024, blocks);
            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCard(out var card));
            Assert.IsType(kind, card);
            Assert.Equal(123456, card.HotelKey);
            Assert.Equal(100001, card.Number);
        }

        [Fact]
        public void GuestCardIsDecoded()
        {
            WriteCard(_cardPath, 1024, "123456 0D 00 02 03 00 00 100001 000000 05",
                "15 30 14 04 09 26 00 00 12 20 12 26", "05 07 00 00 00 00 00 00 01");
            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCard(out var card));
            var guest = Assert.IsType<GuestCard>(card);
            Assert.Equal(2, guest.Building);
            Assert.Equal(new[] { 305, 307 }, guest.Rooms);
            Assert.Equal(new[] { SharedRoom.MeetingRoom, SharedRoom.SharedRoom2 }, guest.SharedRooms.ToArray());
            Assert.Equal(new DateTime(2026, 12, 13, 14, 30, 15), guest.From);
            Assert.Equal(new DateTime(2026, 12, 20, 12, 0, 0), guest.Until);
            Assert.True(guest.CannotOpenDeadbolt);
            Assert.False(guest.IsCancelCard);
        }

        [Fact]
        public void DataCardOpeningsAreReadAcrossSectors32And33()
        {
            // A 4 KB image: sectors 0 to 31 hold 4 blocks each (128 blocks), so sector 32 is
            // blocks 128 to 143 and sector 33 starts at block 144.
            var image = WriteCard(_cardPath, 4096, "123456 0F 00 03 05 02 1E");
            // 30 entries of 9 bytes make 270 bytes. For example, entry 29 is 0D 10 00 29 ...,
            // which the asserts below read as a GuestCard 100029.
            var log = Enumerable.Range(0, 30).SelectMany(i => Hex($"0D 10 00 {i:D2} 30 14 13 12 26")).ToArray();
            // 240 bytes fill data blocks 128 to 142. Block 143 is sector 32's trailer, so the last
            // 30 bytes go to block 144 in sector 33.
            Array.Copy(log, 0, image, 128 * 16, 240);
            Array.Copy(log, 240, image, 144 * 16, 30);
            File.WriteAllBytes(_cardPath, image);

            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCard(out var card));
            var data = Assert.IsType<DataCard>(card);
            Assert.Equal((123456, 305, (byte)2), (data.HotelKey, data.RoomNumber, data.Building));
            Assert.Equal(30, data.Opens.Length);
            Assert.Equal(100029, data.Opens[29].cardNumber);
            Assert.Equal(CardType.GuestCard, data.Opens[29].cardType);
            Assert.Equal(new DateTime(2026, 12, 13, 14, 30, 0), data.Opens[29].time);
        }

        [Fact]
        public void LayoutOutOfRangeIsAnIncorrectCard()
        {
            // The only change from the decoded guest card is the byte after 0D 00. A layout the
            // card class rejects gives IncorrectCard and leaves card null.
            WriteCard(_cardPath, 1024, "123456 0D 00 11 03 00 00 100001 000000 00", "", "05");
            Assert.Equal(IxdezoEncoderError.IncorrectCard, _encoder.ReadCard(out var card));
            Assert.Null(card);
        }

        [Fact]
        public void CardNumberAndHotelKeyAreRead()
        {
            WriteCard(_cardPath, 1024, "123456 0D 00 02 03 00 00 100001");
            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCardNumber(123456, out var number));
            Assert.Equal(100001, number);
            Assert.Equal(IxdezoEncoderError.IncorrectHotelKey, _encoder.ReadCardNumber(654321, out _));
            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCardHotelKey(out var hotelKey));
            Assert.Equal(123456, hotelKey);

            // A blank, all-zero card is not an error: Success with a null number.
            WriteCard(_cardPath, 1024);
            Assert.Equal(IxdezoEncoderError.Success, _encoder.ReadCardNumber(123456, out number));
            Assert.Null(number);
        }

        [Fact]
        public void EncoderFailuresAreReported()
        {
            // With no image file there is no card at all.
            File.Delete(_cardPath);
            Assert.Equal(IxdezoEncoderError.CardNotFound, _encoder.ReadCard(out _));

            var image = WriteCard(_cardPath, 1024, "123456 0F 00 03 05 02 01");
            // The same data card kind on a 1 KB image gives WrongCard; the openings test needs
            // 4096 bytes.
            Assert.Equal(IxdezoEncoderError.WrongCard, _encoder.ReadCard(out _));

            // Byte 816 is the first byte of block 51, sector 12's trailer, so key A no longer
            // matches zero.
            image[51 * 16] = 0xA0;
            File.WriteAllBytes(_cardPath, image);
            Assert.Equal(IxdezoEncoderError.IncorrectCard, _encoder.ReadCard(out _));

            // Port 5 gets EncoderNotFound, while port 1 opens below.
            using (var noEncoder = new IxdezoEncoder(new D3CardEncoder()))
                Assert.Equal(IxdezoEncoderError.EncoderNotFound, noEncoder.InitializeCom(5, 9600));
        }

        [Fact]
        public void D3CardEncoderWritesWithKeyBAndReadsBack()
        {
            var image = WriteCard(_cardPath, 1024);
            // Sector 1's trailer (block 7): key A zero, then the access bytes, then key B all FF.
            // Only the FF key B authenticates.
            Hex("000000000000 FF078069 FFFFFFFFFFFF").CopyTo(image, 7 * 16);
            File.WriteAllBytes(_cardPath, image);
            var block = Hex("0102030405060708090A0B0C0D0E0F10");
            using (var encoder = new D3CardEncoder())
            {
                Assert.Equal(MifareEncoderError.Success, encoder.InitializeCom(1, 9600));
                Assert.Equal(MifareEncoderError.Success, encoder.FindCard());
                Assert.Equal((0x04u, (byte)0x08), (encoder.LastCardTag, encoder.LastCardMemorySize));
                Assert.Equal(MifareEncoderError.AuthenticationError, encoder.AuthenticateSector(1, Hex("000000000000"), KeyMode.KeyB0));
                Assert.Equal(MifareEncoderError.Success, encoder.AuthenticateSector(1, Hex("FFFFFFFFFFFF"), KeyMode.KeyB0));
                Assert.Equal(MifareEncoderError.Success, encoder.WriteBlock(5, block));
                Assert.Equal(MifareEncoderError.Success, encoder.ReadBlock(5, out var read));
                Assert.Equal(block, read);
                Assert.Equal(MifareEncoderError.Success, encoder.Beep());
                Assert.Equal(MifareEncoderError.Success, encoder.HaltCard());
            }
            // The write reached the image file at byte 5 * 16 = 80.
            Assert.Equal(block, File.ReadAllBytes(_cardPath).Skip(5 * 16).Take(16));
        }
    }
}
