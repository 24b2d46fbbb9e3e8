/*
 * Wraps an IMifareCardEncoder to read hotel lock cards and turn their raw blocks into typed
 * results, returning an error code and passing data through out parameters. Every public read
 * first selects a card through _SelectCard, which checks tag and memory size, then authenticates
 * sector 12 and reads block 48, whose bytes 0–2 carry the hotel key and byte 3 the card type.
 * ReadCardNumber and ReadCard build on ReadCardInfo, which adds blocks 49 and 50. ReadCard picks a
 * concrete card class from type bytes, and for data cards calls ReadDataCard, which walks sectors
 * from 32 on to collect 9-byte opening records. Driver MifareEncoderError values become
 * IxdezoEncoderError either through EncoderErrorConvert or through a fixed code chosen at each
 * step.
 */
using System;
using System.Collections.Generic;
using GaldeDex.MifareEncoder;
using GaldeDex.Cards;
using GaldeDex.Utils;

namespace GaldeDex
{
	/// <summary>
	/// Each read is a sequence of FindCard, AuthenticateSector and ReadBlock calls on the one
	/// shared encoder. LastCardTag and LastCardMemorySize carry state from the FindCard just made,
	/// so two reads running at the same time would mix up that state.
	/// </summary>
	public class IxdezoEncoder : IDisposable
	{
		#region Константы

		/// <summary>
		/// Сектор 12 (блоки 48-51) содержит информацию об ID отеля и о карте.
		/// Константа ниже - это ключ для чтения сектора 12.
		/// </summary>
		private static readonly byte[] sector12Key = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		/// <summary>
		/// Константа ниже - это ключ шифрования для чтения секторов карты данных, начиная с 32 (со 128 блока).
		/// </summary>
		private static readonly byte[] mifare49Key = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		private static readonly byte[] defaultKey = new byte[] {255, 255, 255, 255, 255, 255};
		
		/// <summary>
		/// Compared with the encoder's LastCardTag. A card counts as 1K or 4K only when its tag and
		/// its memory size both match the matching pair of constants.
		/// </summary>
		private const byte MIFARE_1K_TAG = 0x04;
		private const byte MIFARE_4K_TAG = 0x02;

		private const byte MIFARE_1K_MEMORY_SIZE = 0x08;
		private const byte MIFARE_4K_MEMORY_SIZE = 0x18;

		#endregion

		#region Поля

		/// <summary>
		/// Dispose disposes this encoder, so this object owns it after construction.
		/// </summary>
		private readonly IMifareCardEncoder _encoder;
		private bool _disposed;

		#endregion

		#region Конструктор/деструктор

		public IxdezoEncoder(IMifareCardEncoder encoder)
		{
			_encoder = encoder;
		}

		#endregion

		#region Методы

		/// <summary>
		/// Folds driver errors into fewer caller-facing codes. Every port and discovery problem
		/// becomes EncoderNotFound, a missing card becomes CardNotFound, and authentication or
		/// block-operation failures become IncorrectCard.
		/// </summary>
		private static IxdezoEncoderError EncoderErrorConvert(MifareEncoderError error)
		{
			switch (error)
			{
				case MifareEncoderError.EncoderNotFound:
					return IxdezoEncoderError.EncoderNotFound;
				case MifareEncoderError.PortIsBusy:
					return IxdezoEncoderError.EncoderNotFound;
				case MifareEncoderError.OpenPortError:
					return IxdezoEncoderError.EncoderNotFound;
				case MifareEncoderError.NoOrIncorrectCard:
					return IxdezoEncoderError.CardNotFound;
				case MifareEncoderError.AuthenticationError:
					return IxdezoEncoderError.IncorrectCard;
				case MifareEncoderError.CardDecrementError:
					return IxdezoEncoderError.IncorrectCard;
				case MifareEncoderError.CardIncrementError:
					return IxdezoEncoderError.IncorrectCard;
				case MifareEncoderError.CardReadError:
					return IxdezoEncoderError.IncorrectCard;
				case MifareEncoderError.CardWriteError:
					return IxdezoEncoderError.IncorrectCard;
				// Any other value, such as Success, is cast and keeps its integer value. Its
				// meaning then follows whichever IxdezoEncoderError member has that number.
				default:
					return (IxdezoEncoderError) error;
			}
		}

		/// <summary>
		/// A busy or unopenable port is reported as EncoderNotFound, the same code as a missing
		/// encoder.
		/// </summary>
		public IxdezoEncoderError InitializeCom(int comPort, int baudRate)
		{
			return EncoderErrorConvert(_encoder.InitializeCom(comPort, baudRate));
		}

		public IxdezoEncoderError InitializeUsb()
		{
			return EncoderErrorConvert(_encoder.InitializeUsb());
		}

		/// <summary>
		/// A right tag with the wrong memory size fails.
		/// </summary>
		private static bool Is1kCard(uint tag, byte memorySize)
		{
			return (tag == MIFARE_1K_TAG) && (memorySize == MIFARE_1K_MEMORY_SIZE);
		}

		private static bool Is4kCard(uint tag, byte memorySize)
		{
			return (tag == MIFARE_4K_TAG) && (memorySize == MIFARE_4K_MEMORY_SIZE);
		}

		private static bool Is1kOr4kCard(uint tag, byte memorySize)
		{
			return Is1kCard(tag, memorySize) || Is4kCard(tag, memorySize);
		}

		/// <summary>
		/// Reads LastCardTag and LastCardMemorySize only after FindCard in CardSelectMode.All
		/// succeeds. Any FindCard error, of whatever kind, is reported as CardNotFound without
		/// conversion. A found card that fails tagChecker gives WrongCard.
		/// </summary>
		private IxdezoEncoderError _SelectCard(Func<uint, byte, bool> tagChecker)
		{
			if (_encoder.FindCard(CardSelectMode.All) != MifareEncoderError.Success)
				return IxdezoEncoderError.CardNotFound;
			var cardTag = _encoder.LastCardTag;
			var cardSize = _encoder.LastCardMemorySize;
			return tagChecker(cardTag, cardSize) ? IxdezoEncoderError.Success : IxdezoEncoderError.WrongCard;
		}

		private IxdezoEncoderError _Select1kCard()
		{
			return _SelectCard(Is1kCard);
		}

		private IxdezoEncoderError _Select4kCard()
		{
			return _SelectCard(Is4kCard);
		}

		/// <summary>
		/// Accepts either size. Only ReadDataCard narrows the check to 4K.
		/// </summary>
		private IxdezoEncoderError _SelectAnyCard()
		{
			return _SelectCard(Is1kOr4kCard);

		}

		/// <summary>
		/// Selects any card, authenticates sector 12 in KeyMode.KeyA0 and reads blocks 48–50. Block
		/// 51, the sector's last block, is not read. On success infoBytes[0], [1] and [2] hold
		/// blocks 48, 49 and 50. On any failure infoBytes stays null, and every authentication or
		/// read error becomes IncorrectCard.
		/// </summary>
		public IxdezoEncoderError ReadCardInfo(out byte[][] infoBytes)
		{
			infoBytes = null;
			var error = _SelectAnyCard();
			if (error != IxdezoEncoderError.Success)
				return error;
			//Открываем ключом сектор 12
			if (_encoder.AuthenticateSector(12, sector12Key, KeyMode.KeyA0) !=
				MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			byte[] buffer1;
			if (_encoder.ReadBlock(48, out buffer1) != MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			byte[] buffer2;
			if (_encoder.ReadBlock(49, out buffer2) != MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			byte[] buffer3;
			if (_encoder.ReadBlock(50, out buffer3) != MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			// Null buffers are rejected as IncorrectCard, so callers can index all three blocks
			// without null checks.
			if ((buffer1 == null) || (buffer2 == null) || (buffer3 == null))
				return IxdezoEncoderError.IncorrectCard;
			infoBytes = new byte[][] {buffer1, buffer2, buffer3};
			return IxdezoEncoderError.Success;
		}

		/// <summary>
		/// Gives the card number from bytes 9–11 of block 48. This happens only for guest and
		/// access cards, and only when bytes 0–2 decode to the given hotelKey.
		/// </summary>
		public IxdezoEncoderError ReadCardNumber(int hotelKey, out int? number)
		{
			number = null;
			IxdezoEncoderError result;
			if ((result = ReadCardInfo(out var infoBytes)) != IxdezoEncoderError.Success)
				return result;
			var cardHotelKey = CardsUtils.SixDigitsNumberFrom3Bytes(infoBytes[0][0], infoBytes[0][1], infoBytes[0][2]);
			// A key that decodes to 0 with a type byte of 0 means a blank card: the method returns
			// Success with number still null. Callers must therefore tell a blank card from a
			// found number by checking for null, not by the error code.
			if (cardHotelKey == 0 && (byte) infoBytes[0][3] == 0)
				return IxdezoEncoderError.Success;
			// The key is checked before the type, so another hotel's card gives IncorrectHotelKey
			// even when it is a guest card.
			if (hotelKey != cardHotelKey)
				return IxdezoEncoderError.IncorrectHotelKey;
			// Byte 3 is cast straight to CardType, whereas ReadCard goes through
			// CardsUtils.GetCardType. An undefined value falls to default and gives WrongCard.
			var cardType = (CardType) infoBytes[0][3];
			// Because number is set to 0 here, every WrongCard return below leaves it at 0 rather
			// than null. Only the blank-card path and the earlier errors leave it null.
			number = 0;
			switch (cardType)
			{
				case CardType.SettingsCard:
					return IxdezoEncoderError.WrongCard;
				case CardType.TimeCard:
					return IxdezoEncoderError.WrongCard;
				case CardType.AllAccessCard:
					return IxdezoEncoderError.WrongCard;
				case CardType.GuestCard:
					number = CardsUtils.SixDigitsNumberFrom3Bytes(infoBytes[0][9], infoBytes[0][10], infoBytes[0][11]);
					break;
				case CardType.AccessCard:
					number = CardsUtils.SixDigitsNumberFrom3Bytes(infoBytes[0][9], infoBytes[0][10], infoBytes[0][11]);
					break;
				case CardType.DataCard:
					return IxdezoEncoderError.WrongCard;
				case CardType.MechanicKey:
					return IxdezoEncoderError.WrongCard;
				default:
					return IxdezoEncoderError.WrongCard;
			}
			return IxdezoEncoderError.Success;
		}

		/// <summary>
		/// Reads only block 48 and decodes bytes 0–2, without checking the card type or whether the
		/// card is blank. hotelKey stays -1 on every failure path.
		/// </summary>
		public IxdezoEncoderError ReadCardHotelKey(out int hotelKey)
		{
			hotelKey = -1;
			var error = _SelectAnyCard();
			if (error != IxdezoEncoderError.Success)
				return error;
			//Открываем ключом сектор 12
			if (_encoder.AuthenticateSector(12, sector12Key, KeyMode.KeyA0) !=
				MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			byte[] buffer1;
			if (_encoder.ReadBlock(48, out buffer1) != MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			hotelKey = CardsUtils.SixDigitsNumberFrom3Bytes(buffer1[0], buffer1[1], buffer1[2]);
			return IxdezoEncoderError.Success;
		}

		/// <summary>
		/// Reads a 4K data card: header fields come from block 48, then the opening log from block
		/// 128 on. hotelKey, roomNumber, buildingID and opensAmount are filled as soon as block 48
		/// is read, so a later failure returns them set while opens stays null.
		/// </summary>
		public IxdezoEncoderError ReadDataCard(out int hotelKey, out byte buildingID, out int roomNumber, out int opensAmount, out Opening[] opens)
		{
			hotelKey = 0;
			roomNumber = 0;
			buildingID = 0;
			opensAmount = 0;
			var opensList = new List<Opening>();
			opens = null;
			// Карта данных может быть только 4к
			IxdezoEncoderError result;
			// A 1K card gives WrongCard here through _SelectCard.
			if ((result = _Select4kCard()) != IxdezoEncoderError.Success)
				return result;
			//Открываем ключом сектор 12
			if (_encoder.AuthenticateSector(12, sector12Key, KeyMode.KeyA0) !=
				MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			var buffer = new List<byte>();
			//минимальный номер используемого блока данных
			byte dataBlock = 128;
			// В блоке 48 информация о настоящей карте, начиная со 128 блока - информация об открытиях. Одно открытие занимает 9 байт
			byte[] infoBytes;
			if (_encoder.ReadBlock(48, out infoBytes) != MifareEncoderError.Success)
				return IxdezoEncoderError.IncorrectCard;
			hotelKey = CardsUtils.SixDigitsNumberFrom3Bytes(infoBytes[0], infoBytes[1], infoBytes[2]);
			// Byte 5 counts hundreds and byte 6 is added on. For example, bytes 12 and 5 give room
			// 1205.
			roomNumber = infoBytes[5] * 100 + infoBytes[6];
			buildingID = infoBytes[7];
			// This is a single byte, so there are at most 255 openings.
			opensAmount = infoBytes[8];
			// Number of blocks to read: 9 bytes per opening spread over 16-byte blocks, rounded
			// down, plus one. For 5 openings, 45 / 16 = 2, plus 1 gives 3 blocks (48 bytes). For 0
			// openings one block is still read. For 16 openings, 144 / 16 = 9, plus 1 gives 10
			// blocks.
			var rest = opensAmount * 9 / 16 + 1;
			while (rest > 0)
			{
				//Номер сектора, где хранятся данные об открытиях
				var groupNumber = (byte) (32 + (dataBlock / 16 - 8));
				// Each pass starts in a new sector, so that sector is authenticated with
				// mifare49Key before any of its blocks are read.
				if (_encoder.AuthenticateSector(groupNumber, mifare49Key, KeyMode.KeyA0) != MifareEncoderError.Success)
					return IxdezoEncoderError.IncorrectCard;
				// At most 15 data blocks are read per sector. The last pass reads only what
				// remains of rest.
				for (var index = 0; index < Math.Min(15, rest); index++)
				{
					if (_encoder.ReadBlock(dataBlock++, out var bytesArray) != MifareEncoderError.Success)
						return IxdezoEncoderError.IncorrectCard;
					buffer.AddRange(bytesArray);
				}
				// rest can reach zero or below here, which ends the loop. After 15 reads dataBlock
				// sits on the sector's 16th block, for example 143, and the increment below moves
				// it to 144.
				rest -= 15;
				dataBlock++; //Каждая 16 - блок - трейлер, поэтому должен быть пропущен
			}
			// Разобрать буфер с открытиями в список. Принимаются только открытия картами доступа.
			var index1 = 0;
			// The block count above ensures buffer holds at least opensAmount * 9 bytes. Each
			// record starts at index1: byte 0 is the card type, bytes 1–3 the card number, and
			// bytes 4–8 the time, passed to FullTimeFromBytes in reverse order with a final 0. A
			// single disallowed type aborts the whole read with IncorrectCard, leaving opens null.
			for (var real = 0; real < opensAmount; real++)
			{
				var cardType = CardsUtils.GetCardType((byte) buffer[index1]);
				if (cardType != CardType.AccessCard && cardType != CardType.AllAccessCard &&
					cardType != CardType.GuestCard && cardType != CardType.MechanicKey)
					return IxdezoEncoderError.IncorrectCard;
				opensList.Add(new Opening(cardType, CardsUtils.SixDigitsNumberFrom3Bytes(buffer[index1 + 1], buffer[index1 + 2], buffer[index1 + 3]), CardsUtils.FullTimeFromBytes(buffer[index1 + 8], buffer[index1 + 7], buffer[index1 + 6], buffer[index1 + 5], buffer[index1 + 4], 0)));
				index1 += 9;
			}
			opens = opensList.ToArray();
			return IxdezoEncoderError.Success;
		}

		/// <summary>
		/// Turns the three sector 12 blocks into a concrete IxdezoCard, and compares no hotel key.
		/// Byte 3 of block 48 picks the card type, then byte 4 (settings), byte 15 (shared-door
		/// kind), byte 5 (access) or byte 7 (all-access) picks the subtype. Each class parses the
		/// blocks in LoadFromBytes; a false result or an unknown type gives IncorrectCard.
		/// </summary>
		public IxdezoEncoderError ReadCard(out IxdezoCard card)
		{
			card = null;
			IxdezoEncoderError result;
			if ((result = ReadCardInfo(out var infoBytes)) != IxdezoEncoderError.Success)
				return result;
			// Пустая карта
			if (CardsUtils.SixDigitsNumberFrom3Bytes(infoBytes[0][0], infoBytes[0][1], infoBytes[0][2]) == 0)
				return IxdezoEncoderError.Success;
			var cardType = CardsUtils.GetCardType(infoBytes[0][3]);
			switch (cardType)
			{
				case CardType.SettingsCard:
					var settingType = CardsUtils.GetSettingType(infoBytes[0][4]);
					switch (settingType)
					{
						case SettingsCardType.Room:
							var cardRoom = new RoomCard();
							if (!cardRoom.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = cardRoom;
							return IxdezoEncoderError.Success;
						case SettingsCardType.SharedDoor:
							var sharedDoorType = CardsUtils.GetSharedDoor(infoBytes[0][15]);
							switch (sharedDoorType)
							{
								case SharedDoorType.Gate:
									var gateCard = new GateCard();
									if (!gateCard.LoadFromBytes(infoBytes))
										return IxdezoEncoderError.IncorrectCard;
									card = gateCard;
									return IxdezoEncoderError.Success;
								case SharedDoorType.Building:
									var buildingCard = new BuildingCard();
									if (!buildingCard.LoadFromBytes(infoBytes))
										return IxdezoEncoderError.IncorrectCard;
									card = buildingCard;
									return IxdezoEncoderError.Success;
								case SharedDoorType.Floor:
									var floorCard = new FloorCard();
									if (!floorCard.LoadFromBytes(infoBytes))
										return IxdezoEncoderError.IncorrectCard;
									card = floorCard;
									return IxdezoEncoderError.Success;
								default:
									return IxdezoEncoderError.IncorrectCard;
							}
						case SettingsCardType.SharedRoom:
							var sharedRoomCard = new SharedRoomCard();
							if (!sharedRoomCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = sharedRoomCard;
							return IxdezoEncoderError.Success;
						case SettingsCardType.Group:
							var groupCard = new GroupCard();
							if (!groupCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = groupCard;
							return IxdezoEncoderError.Success;
						default:
							return IxdezoEncoderError.IncorrectCard;
					}
				case CardType.TimeCard:
					var timeCard = new TimeCard();
					if (!timeCard.LoadFromBytes(infoBytes))
						return IxdezoEncoderError.IncorrectCard;
					card = timeCard;
					return IxdezoEncoderError.Success;
				case CardType.AccessCard:
					var accessCardType = CardsUtils.GetAccessType(infoBytes[0][5]);
					switch (accessCardType)
					{
						case AccessCardType.Buildings:
							var buildingsCard = new BuildingsCard();
							if (!buildingsCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = buildingsCard;
							return IxdezoEncoderError.Success;
						case AccessCardType.Floors:
							var floorsCard = new FloorsCard();
							if (!floorsCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = floorsCard;
							return IxdezoEncoderError.Success;
						case AccessCardType.Groups:
							var groupsCard = new GroupsCard();
							if (!groupsCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = groupsCard;
							return IxdezoEncoderError.Success;
						case AccessCardType.Room:
							var maintenanceCard = new MaintenanceCard();
							if (!maintenanceCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = maintenanceCard;
							return IxdezoEncoderError.Success;
						default:
							return IxdezoEncoderError.IncorrectCard;
					}
				case CardType.AllAccessCard:
					var allAccesType = CardsUtils.GetAllAccesType(infoBytes[0][7]);
					switch (allAccesType)
					{
						case AllAccessCardType.EmergencyCard:
							var emergencyCard = new EmergencyCard();
							if (!emergencyCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = emergencyCard;
							return IxdezoEncoderError.Success;
						case AllAccessCardType.BlockingCard:
							var blockingCard = new BlockingCard();
							if (!blockingCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = blockingCard;
							return IxdezoEncoderError.Success;
						case AllAccessCardType.MasterCard:
							var masterCard = new MasterCard();
							if (!masterCard.LoadFromBytes(infoBytes))
								return IxdezoEncoderError.IncorrectCard;
							card = masterCard;
							return IxdezoEncoderError.Success;
						default:
							return IxdezoEncoderError.IncorrectCard;
					}
				case CardType.GuestCard:
					var guestCard = new GuestCard();
					if (!guestCard.LoadFromBytes(infoBytes))
						return IxdezoEncoderError.IncorrectCard;
					card = guestCard;
					return IxdezoEncoderError.Success;
				case CardType.DataCard:
					{
						IxdezoEncoderError res;
						// ReadDataCard does its own FindCard and sector 12 authentication and
						// needs a 4K card, so a 1K card typed as a data card gives WrongCard. The
						// opening count is discarded because the array's length already equals it.
						if ((res = ReadDataCard(out var cardHotelKey, out var bID, out var room, out var _,
							out var cardOpens)) != IxdezoEncoderError.Success)
							return res;
						card = new DataCard(cardHotelKey, bID, room, cardOpens);
						return IxdezoEncoderError.Success;
					}
				// CardType.MechanicKey has no case here, so it ends up as IncorrectCard.
				default:
					return IxdezoEncoderError.IncorrectCard;
			}
		}

		#endregion
		#region IDisposable methods

		public void Dispose()
		{
			// A second call does nothing. The flag is set only after _encoder.Dispose returns, so
			// if that call throws, a later Dispose tries again.
			if (_disposed) return;
			_encoder.Dispose();
			_disposed = true;
		}

		#endregion
	}
}
