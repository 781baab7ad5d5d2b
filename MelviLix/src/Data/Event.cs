/*
 * Holds one event message with its text, subject, image, sound, text-to-speech settings and sender
 * details, and controls how it is written to and read from SerializationInfo. Writing stores
 * thirteen named values. Reading requires the first three, stops early when Sound is absent, and
 * otherwise checks most later entries one by one. Id, the acknowledgment fields and Comment are
 * not stored, so a deserialized event starts with a fresh Id and their initial values.
 */
#region
using MelviLix.Helpers.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;
#endregion

namespace MelviLix.Data
{
    [Serializable]
    public class Event : ISerializable
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public EventType MessageType { get; set; }

        public bool AcknowledgmentRequired { get; set; }

        public bool Acknowledged { get; set; }

        public string? AcknowledgedBy { get; set; } = "";

        public string? Comment { get; set; } = "";

        public string Image { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        [Browsable(false)]
        public DateTime Time { get; set; }

        /// <summary>
        /// Joins Time's current-culture short date and short time with a space. The empty setter
        /// discards assigned values, so this text always follows Time.
        /// </summary>
        public string TimeString
        {
            get
            {
                return Time.ToShortDateString() + " " + Time.ToShortTimeString();
            }
            set { }
        }

        [Browsable(false)]
        public bool Seen { get; set; }

        public string TTSText { get; set; }

        public string Sound { get; set; }

        public int TTSDelay { get; set; }

        public string From { get; set; }
        public string FromDisplay { get; set; }
        public string FromEmail { get; set; }
        public string To { get; set; }
        /// <summary>
        /// Gives every stored string an empty value and Time the local time at creation, so none of
        /// the string properties starts as null.
        /// </summary>
        public Event()
        {
            Message = "";

            Subject = "";
            Time = DateTime.Now;
            Seen = false;
            Sound = "";
            TTSText = "";
            Image = "";
            From = "";
            FromDisplay = "";
            FromEmail = "";
            To = "";
        }

        /// <summary>
        /// Chaining to this() fills in the defaults first, so any value not read below keeps them.
        /// </summary>
        public Event(SerializationInfo info, StreamingContext ctxt) : this()
        {
            // Any exception while reading is swallowed by the catch below. Fields read before the
            // failure keep their values, the rest keep the defaults, and the constructor still
            // completes.
            try
            {
                Message = (string)info.GetValue("Message", typeof(string));
                Time = (DateTime)info.GetValue("Time", typeof(DateTime));
                Seen = (bool)info.GetValue("Seen", typeof(bool));
                // Data without a Sound entry holds only Message, Time and Seen. Returning here
                // leaves every later field at its default.
                if (!SerCheck.HasValue(info, nameof(Sound), typeof(string)))
                    return;
                // Once Sound is present, Sound, TTSText, TTSDelay and Image are read without
                // checks. If one of them is missing, reading throws into the catch and stops
                // there.
                Sound = (string)info.GetValue("Sound", typeof(string));
                TTSText = (string)info.GetValue("TTSText", typeof(string));
                TTSDelay = (int)info.GetValue("TTSDelay", typeof(int));
                Image = (string)info.GetValue("Image", typeof(string));
                // Each remaining entry is optional and is read only when SerCheck reports it, so
                // any subset of them may be present.
                if (SerCheck.HasValue(info, nameof(MessageType), typeof(EventType)))
                    MessageType = (EventType)info.GetValue(nameof(MessageType), typeof(EventType));

                if (SerCheck.HasValue(info, nameof(Subject), typeof(string)))
                    Subject = (string)info.GetValue(nameof(Subject), typeof(string));

                if (SerCheck.HasValue(info, nameof(From), typeof(string)))
                    From = (string)info.GetValue(nameof(From), typeof(string));
              
                if (SerCheck.HasValue(info, nameof(FromDisplay), typeof(string)))
                    FromDisplay = (string)info.GetValue(nameof(FromDisplay), typeof(string));

                if (SerCheck.HasValue(info, nameof(FromEmail), typeof(string)))
                    FromEmail = (string)info.GetValue(nameof(FromEmail), typeof(string));

                if (SerCheck.HasValue(info, nameof(To), typeof(string)))
                    To = (string)info.GetValue(nameof(To), typeof(string));
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Writes under the same names the serialization constructor reads. A new field needs an
        /// entry here and a HasValue-guarded read there, so that data without it still loads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Message", Message);
            info.AddValue("Time", Time);
            info.AddValue("Seen", Seen);
            info.AddValue("Sound", Sound);
            info.AddValue("TTSText", TTSText);
            info.AddValue("TTSDelay", TTSDelay);
            info.AddValue("Image", Image);
            info.AddValue(nameof(MessageType), MessageType);
            info.AddValue(nameof(Subject), Subject);
            info.AddValue(nameof(From), From);
            info.AddValue(nameof(FromDisplay), FromDisplay);
            info.AddValue(nameof(FromEmail), FromEmail);
            info.AddValue(nameof(To), To);
        }
    }
}
