/*
 * Frames requests to an axes controller as telegrams made of two signature bytes, a command id, a
 * data length and a header CRC-8, followed, when there is payload, by the data and a second CRC-8.
 * Each public operation takes the lock, builds its telegram with CreateTelegram and passes it to
 * Execute. Execute sends the telegram, reads one reply through RecvTelegram, checks it and retries
 * on any exception. Replies with the CmdReply id must carry an Ack status byte, and a reply id
 * other than the expected one is rejected. Axis positions are coded big-endian.
 */
using System;
using System.Collections.Generic;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using WelsaLix;
using HI = CYVELIA.Hal.Interfaces;

namespace WelsaLix
{
	/// <summary>
	/// Defines a binary variable length protocol over the com interface
	/// </summary>
	internal class BinaryVarLenProtocol : IProtocol
	{
		private enum eMasterCmdIds : byte
		{
			GetStatus = 0x01,
			MoveToPos = 0x02,
			MoveToSpecialPos = 0x03,
			GetCurPos = 0x04,
			AbortMovement = 0x05,
		}

		/// <summary>
		/// Reply ids sent by the controller; Execute compares each reply against the id its request
		/// expects.
		/// </summary>
		private enum eSlaveCmdIds : byte
		{
			CmdReply = 0x65,
			CurStatus = 0x66,
			CurPosition = 0x67,
		}

		/// <summary>
		/// Status carried as the first data byte of a CmdReply; any value other than Ack makes
		/// Execute throw.
		/// </summary>
		private enum eCmdReplyStatus : byte
		{
			Ack = 0,
			ErrorIsBusy = 1,
			GeneralError = 2,
			WrongChecksum = 3,
			InvalidCommand = 4,
			InvalidValue = 5,
		}

		private class RecvData
		{
			public eSlaveCmdIds CmdId { get; set; }
			public byte[] Data { get; set; }
		}

		private bool _disposed;
		/// <summary>
		/// Serialises whole request/reply exchanges, so two threads cannot interleave their
		/// telegrams or read each other's replies.
		/// </summary>
		private readonly object _sync;
		/// <summary>
		/// The data part and its own trailing CRC-8 byte follow these five bytes and are not
		/// counted here.
		/// </summary>
		private const int TelegramHeaderSize = 5;    // Signature (2 bytes), CmdId (1 byte), DataLength (1 byte), CRC-8 (1 byte)
		private const byte TelegramHeaderStartByte1 = 0x53;
		private const byte TelegramHeaderStartByte2 = 0x56;
		private const SVBinaryCoder.Endianness TargetEndianness = SVBinaryCoder.Endianness.Big;

		public int TimeoutMs { get; set; }
		public int NofRetries { get; set; }
		private HI.ITransportLayer _transportLayer;
		public bool IsAlive
		{
			get
			{
				lock (_sync)
				{
					return _transportLayer != null && _transportLayer.IsOpen;
				}
			}
		}

		/// <summary>
		/// Casts the first data byte of the CurStatus reply directly to eAxesStatus.
		/// </summary>
		public eAxesStatus GetCurStatus()
		{
			lock (_sync)
			{
				// Create telegram
				byte[] telegram = CreateTelegram(eMasterCmdIds.GetStatus, new byte[0]);

				// Execute
				RecvData recvData = Execute(telegram, eSlaveCmdIds.CurStatus, TimeoutMs, NofRetries);

				// Parse result
				return (eAxesStatus)recvData.Data[0];
			}
		}

		/// <summary>
		/// Returns as soon as an Ack CmdReply arrives; nothing here waits for the movement to
		/// finish.
		/// </summary>
		public void BeginMoveToPos(Dictionary<byte, int> axisAndPoses)
		{
			lock (_sync)
			{
				// Create telegram
				byte[] telegram = CreateTelegram(eMasterCmdIds.MoveToPos, BinaryProtocolHelper.ToBinary(axisAndPoses, TargetEndianness));

				// Execute
				Execute(telegram, eSlaveCmdIds.CmdReply, TimeoutMs, NofRetries);

				// Parse result
				// ...done
			}
		}

		/// <summary>
		/// The payload is the single byte value of the special position id.
		/// </summary>
		public void BeginMoveToSpecialPos(eSpecialPos specialPosId)
		{
			lock (_sync)
			{
				// Create telegram
				byte[] telegram = CreateTelegram(eMasterCmdIds.MoveToSpecialPos, new byte[] { (byte)specialPosId });

				// Execute
				Execute(telegram, eSlaveCmdIds.CmdReply, TimeoutMs, NofRetries);

				// Parse result
				// ...done
			}
		}

		/// <summary>
		/// Decodes the CurPosition payload with the same byte order BeginMoveToPos uses for
		/// encoding.
		/// </summary>
		public Dictionary<byte, int> GetCurPos()
		{

			lock (_sync)
			{
				// Create telegram
				byte[] telegram = CreateTelegram(eMasterCmdIds.GetCurPos, new byte[0]);

				// Execute
				RecvData recvData = Execute(telegram, eSlaveCmdIds.CurPosition, TimeoutMs, NofRetries);

				// Parse result
				return BinaryProtocolHelper.FromBinary(recvData.Data, TargetEndianness);
			}
		}

		public void AbortMovement()
		{
			lock (_sync)
			{
				// Create telegram
				byte[] telegram = CreateTelegram(eMasterCmdIds.AbortMovement, new byte[0]);

				// Execute
				Execute(telegram, eSlaveCmdIds.CmdReply, TimeoutMs, NofRetries);

				// Parse result
				// ...done
			}
		}

		#region IDisposable

		~BinaryVarLenProtocol()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closes and nulls the transport under the lock, so IsAlive reports false afterwards; the
		/// finalizer path closes it too.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			_disposed = true;

			lock (_sync)
			{
				if (_transportLayer != null)
				{
					_transportLayer.Close();
					_transportLayer = null;
				}
			}
		}
		#endregion

		#region Construction
		/// <summary>
		/// The transport is opened immediately, so a null transportLayer throws here.
		/// </summary>
		public BinaryVarLenProtocol(HI.ITransportLayer transportLayer, int timeoutMs, int nofRetries)
		{
			_sync = new object();

			TimeoutMs = timeoutMs;
			NofRetries = nofRetries;

			_transportLayer = transportLayer;
			_transportLayer.Open();
		}
		#endregion

		#region Create telegram
		/// <summary>
		/// Example: empty data gives 5 bytes; 3 data bytes give 5 + 3 + 1 = 9 bytes, with the data
		/// at indexes 5 to 7 and the data CRC at index 8.
		/// </summary>
		private byte[] CreateTelegram(eMasterCmdIds cmdId, byte[] data)
		{
			// Create design header
			byte[] telegram = new byte[((data.Length == 0) ? TelegramHeaderSize : (TelegramHeaderSize + data.Length + 1))];
			telegram[0] = TelegramHeaderStartByte1;
			telegram[1] = TelegramHeaderStartByte2;
			telegram[2] = (byte)cmdId;
			telegram[3] = (byte)data.Length;
			// The header CRC covers the first four bytes: signature, command id and length.
			telegram[4] = BinaryProtocolHelper.CalcCRC8(telegram, 0, TelegramHeaderSize - 1);

			if (data.Length > 0)
			{
				// Add data
				Array.Copy(data, 0, telegram, TelegramHeaderSize, data.Length);

				// Add data CRC-8
				telegram[telegram.Length - 1] = BinaryProtocolHelper.CalcCRC8(telegram, TelegramHeaderSize, data.Length);
			}

			return telegram;
		}
		#endregion

		#region Execute
		/// <summary>
		/// The do-while runs once and then nofRetries more times, so 3 retries allow up to four
		/// attempts. Each attempt resends the whole telegram. The callers pass TimeoutMs and
		/// NofRetries, so the default values are not used by them.
		/// </summary>
		private RecvData Execute(byte[] telegram, eSlaveCmdIds expectedRecvCmdId, int timeoutMs = 1000, int nofRetries = 3)
		{
			Exception lastException = null;
			RecvData recvData = null;
			do
			{
				try
				{
					// Send...
					SendTelegram(telegram, timeoutMs);

					// Recv...
					recvData = RecvTelegram(timeoutMs);

					// Process reply
					if (recvData.CmdId == eSlaveCmdIds.CmdReply)
					{
						// Do we have sata status reply?
						eCmdReplyStatus status = (eCmdReplyStatus)recvData.Data[0];
						// Checked before the id comparison, so a rejected request reports the
						// controller's status rather than an unexpected-id error.
						if (status != eCmdReplyStatus.Ack)
							throw new SVException(string.Format("BinarayVarLenProtol: CmdReplyStatus Error [{0}]", status));
					}

					// Do we have a recieved cmd wrong
					if (recvData.CmdId != expectedRecvCmdId)
						throw new SVException(string.Format("BinarayVarLenProtol: Unexpected response cmd id [{0}]", recvData.CmdId));

				}
				catch (Exception e)
				{
					SVLogger.Warning("BinarayVarLenProtol Error: " + e, e);
					lastException = e;
					recvData = null;
					// In a do-while, continue jumps to the condition, so each failure consumes one
					// retry; the break below leaves the loop on success.
					continue;
				}
				break;
			}
			while (nofRetries-- > 0);

			// recvData stays null only when the last attempt failed, and its exception is
			// rethrown.
			if (recvData == null)
				throw lastException;

			return recvData;
		}

		private void SendTelegram(byte[] telegramData, int timeoutMs)
		{
			_transportLayer.Write(telegramData,timeoutMs);
		}

		#region RecvData
		/// <summary>
		/// Reads the fixed five-byte header first and validates its signature and CRC. It then uses
		/// the length byte to read the data plus its trailing CRC-8. A length of 0 yields an empty
		/// Data array.
		/// </summary>
		private RecvData RecvTelegram(int timeoutMs)
		{
			byte[] recvData = new byte[0];

			// Receive telegram header
			byte[] telegramHeaderBuffer = new byte[TelegramHeaderSize];
			 _transportLayer.Read(telegramHeaderBuffer, 0, telegramHeaderBuffer.Length, timeoutMs);

			// Has correct header?
			if (telegramHeaderBuffer[0] != TelegramHeaderStartByte1 || telegramHeaderBuffer[1] != TelegramHeaderStartByte2)
				throw new SVException("Start byte incorrect");

			// Test CRC for header
			if (telegramHeaderBuffer[4] != BinaryProtocolHelper.CalcCRC8(telegramHeaderBuffer, 0, 4))
				throw new SVException("CRC error in header");

			// Get rest of data
			if (telegramHeaderBuffer[3] != 0)
			{
				// Read
				int dataLength = (int)telegramHeaderBuffer[3];
				// Example: a length byte of 2 reads 3 bytes; the CRC is computed over the first 2
				// and compared with the third.
				byte[] telegramDataWithCrc = new byte[dataLength + 1];
				 _transportLayer.Read(telegramDataWithCrc, 0, telegramDataWithCrc.Length, timeoutMs);

				// Test CRC for data
				if (telegramDataWithCrc[telegramDataWithCrc.Length - 1] != BinaryProtocolHelper.CalcCRC8(telegramDataWithCrc, 0, dataLength))
					throw new SVException("CRC error in data");

				// Isolate data
				recvData = new byte[dataLength];
				Array.Copy(telegramDataWithCrc, recvData, recvData.Length);
			}

			// The command id byte is cast unchecked; an unknown id reaches Execute and fails the
			// expected-id check there.
			return new RecvData { CmdId = (eSlaveCmdIds)telegramHeaderBuffer[2], Data = recvData };
		}
		#endregion

		#endregion
	}
}
