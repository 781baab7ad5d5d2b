/*
 * Holds one alert's message, time, seen flag and optional sound, spoken text, delay and image, and
 * saves and restores them through ISerializable under fixed string keys. GetObjectData writes all
 * seven keys. The serialization constructor reads them back, but reads the last four only when
 * SerCheck.HasValue reports a Sound entry.
 */
using MelviLix.Helpers.Serialization;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MelviLix.Data
{
    [Serializable]
    public class Alert : ISerializable
    {
        /// <summary>
        /// A new alert starts unseen, with an empty message and the current local time. Sound,
        /// TTSText, TTSDelay and Image stay null or 0.
        /// </summary>
        public Alert()
        {
            this.Message = "";
            this.Time = DateTime.Now;
            this.Seen = false;
        }
        /// <summary>
        /// This constructor does not chain to the parameterless one, so any field not read here
        /// stays null, 0, false or default DateTime. An exception from any read silently stops the
        /// remaining reads, and the object is still created.
        /// </summary>
        public Alert(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                this.Message = (string)info.GetValue("Message", typeof(string));
                this.Time = (DateTime)info.GetValue("Time", typeof(DateTime));
                this.Seen = (bool)info.GetValue("Seen", typeof(bool));
                if (SerCheck.HasValue(info, "Sound", typeof(string)))
                {
                    this.Sound = (string)info.GetValue("Sound", typeof(string));
                    this.TTSText = (string)info.GetValue("TTSText", typeof(string));
                    this.TTSDelay = (int)info.GetValue("TTSDelay", typeof(int));
                    this.Image = (string)info.GetValue("Image", typeof(string));
                }
            }
            catch (Exception)
            {
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Message", this.Message);
            info.AddValue("Time", this.Time);
            info.AddValue("Seen", this.Seen);
            info.AddValue("Sound", this.Sound);
            info.AddValue("TTSText", this.TTSText);
            info.AddValue("TTSDelay", this.TTSDelay);
            info.AddValue("Image", this.Image);
        }

        public string Image { get; set; }
        public string Message { get; set; }
        [Browsable(false)]
        public DateTime Time { get; set; }
        public string Sound { get; set; }
        public string TTSText { get; set; }
        public int TTSDelay { get; set; }
        /// <summary>
        /// Shows the date part, a space, then the time part, both in the current culture's short
        /// formats. The setter discards any assigned value, so Time is unchanged.
        /// </summary>
        public string TimeString {
            get
            {
                return this.Time.ToShortDateString() + " " + this.Time.ToShortTimeString();
            }
            set
            {
                return;
            }
        }
        [Browsable(false)]
        public bool Seen { get; set; }
    }
}
