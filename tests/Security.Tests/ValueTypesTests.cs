using GaldeDex;
using Xunit;

namespace Security.Tests
{
    public class ValueTypesTests
    {
        [Fact]
        public void EachValueTypeTakesExactlyItsRange()
        {
            // Both bounds are inclusive, and Create gives null outside them. Hotel keys and card
            // numbers are exactly six digits, rooms are 101 to 9999, and buildings and mutual
            // rooms start at 1.
            Assert.Null(HotelKey.Create(99_999));
            Assert.Equal(100_000, HotelKey.Create(100_000).Value);
            Assert.Equal(999_999, HotelKey.Create(999_999).Value);
            Assert.Null(HotelKey.Create(1_000_000));

            Assert.Null(CardNumber.Create(99_999));
            Assert.Equal(100_000, CardNumber.Create(100_000).Value);
            Assert.Equal(999_999, CardNumber.Create(999_999).Value);
            Assert.Null(CardNumber.Create(1_000_000));

            Assert.Null(Building.Create(0));
            Assert.Equal(1, Building.Create(1).Id);
            Assert.Equal(16, Building.Create(16).Id);
            Assert.Null(Building.Create(17));

            Assert.Null(RoomNumber.Create(100));
            Assert.Equal(101, RoomNumber.Create(101).Value);
            Assert.Equal(9999, RoomNumber.Create(9999).Value);
            Assert.Null(RoomNumber.Create(10_000));

            Assert.Null(MutualRoom.Create(0));
            Assert.Equal(1, MutualRoom.Create(1).Id);
            Assert.Equal(8, MutualRoom.Create(8).Id);
            Assert.Null(MutualRoom.Create(9));
        }
    }
}
