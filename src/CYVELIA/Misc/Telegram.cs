/*
 * Holds a message with a one-byte telegram ID, a one-byte command ID, a timestamp and an optional
 * byte payload. Static helpers build replies that copy the query's telegram ID: one with a fixed
 * command ID and no payload, the other with a BinaryFormatter-serialized exception as payload. The
 * stream methods copy only the raw payload; the IDs and timestamp are not written.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CYVELIA.Misc {
    public class Telegram {
        public byte TelegramID { get; set; }

        public byte CmdID { get; set; }

        public DateTime Timestamp { get; set; }

        public byte[] Data { get; set;  }

    

        /// <summary>
        /// Only the telegram ID is copied; Timestamp stays default and Data stays null.
        /// </summary>
        public static Telegram GetACQ(Telegram query) {
            Telegram ret = new Telegram();
            ret.TelegramID = query.TelegramID;
            ret.CmdID = 253;
            return ret;
        }

        /// <summary>
        /// The exception must be serializable by BinaryFormatter, or Serialize throws before a
        /// reply is built.
        /// </summary>
        public static Telegram GetNAK(Telegram query, Exception exc) {
            MemoryStream mstrEx = new MemoryStream();
            BinaryFormatter bfEx = new BinaryFormatter();
            bfEx.Serialize(mstrEx, exc);

            byte[] data = mstrEx.ToArray();    

            Telegram ret = new Telegram();
            ret.TelegramID = query.TelegramID;
            ret.CmdID = 254;
            ret.Data = data;
            return ret;
        }
       
        #region C'tors
        public Telegram() {

        }

        public Telegram(byte cmdID) {
            this.CmdID = cmdID;
            this.Data = null;
        }

        public Telegram(byte cmdID, byte[] data) {
            this.CmdID = cmdID;
            this.Data = data;
        }
        #endregion
        /// <summary>
        /// A null payload writes nothing.
        /// </summary>
        public void DataToByteStream(Stream ostr) {
            if (this.Data != null) {
                ostr.Write(this.Data, 0, this.Data.Length);
            }
        }

        /// <summary>
        /// Sizes Data to the stream's whole Length and reads from the current position in one call,
        /// so the stream should be at position 0; an empty stream leaves Data null.
        /// </summary>
        public void DataFromByteStream(Stream istr) {
            if (istr.Length > 0) {
                this.Data = new byte[istr.Length];
                istr.Read(this.Data, 0, (int)istr.Length);
            } else {
                this.Data = null;
            }
        }

        /// <summary>
        /// returns length of payload part
        /// </summary>
        public int DataSize {
            get {
                return this.Data == null ? 0 : this.Data.Length;
            }
        }

        public override string ToString() {
            return String.Format("T:{0} C:{1} DataLen:{2}", TelegramID, CmdID, this.Data != null ? this.Data.Length : 0);
        }
    }
}
