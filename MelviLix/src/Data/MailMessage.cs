/*
 * Holds one mail message's subject, body, sender, recipient list, time, seen and outgoing flags
 * and display strings, and saves and restores them through ISerializable. GetObjectData writes ten
 * keys, and the serialization constructor reads back the same ten names. A key renamed in one
 * method must therefore be renamed in the other.
 */
using MelviLix.Helpers.Serialization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelviLix.Data
{
    [Serializable]
    public class MailMessage : ISerializable
    {
        /// <summary>
        /// Starts as an unseen incoming message with empty strings, an empty recipient list and the
        /// current local time.
        /// </summary>
        public MailMessage()
        {
            this.Subject = "";
            this.Message = "";
            this.From = "";
            this.To = new List<string>();
            this.Time = DateTime.Now;
            this.Seen = false;
            this.Outgoing = false;
            this.ToDisplay = "";
            this.FromDisplay = "";
            this.FromEmail = "";
        }
        /// <summary>
        /// Reads all ten keys unconditionally. SerializationInfo.GetValue throws when a key is
        /// absent, and any exception silently stops the remaining reads. Because this constructor
        /// does not chain to the parameterless one, unread strings and To stay null and unread
        /// flags stay false.
        /// </summary>
        public MailMessage(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                this.Subject = (string)info.GetValue("Subject", typeof(string));
                this.Message = (string)info.GetValue("Message", typeof(string));
                this.From = (string)info.GetValue("From", typeof(string));
                this.Time = (DateTime)info.GetValue("Time", typeof(DateTime));
                this.Seen = (bool)info.GetValue("Seen", typeof(bool));
                this.To = (List<string>)info.GetValue("To", typeof(List<string>));
                this.Outgoing = (bool)info.GetValue("Outgoing", typeof(bool));
                this.FromDisplay = (string)info.GetValue("FromDisplay", typeof(string));
                this.ToDisplay = (string)info.GetValue("ToDisplay", typeof(string));
                this.FromEmail = (string)info.GetValue("FromEmail", typeof(string));
            }
            catch (Exception)
            {
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Subject", this.Subject);
            info.AddValue("Message", this.Message);
            info.AddValue("From", this.From);
            info.AddValue("Time", this.Time);
            info.AddValue("Seen", this.Seen);
            info.AddValue("To", this.To);
            info.AddValue("Outgoing", this.Outgoing);
            info.AddValue("FromDisplay", this.FromDisplay);
            info.AddValue("ToDisplay", this.ToDisplay);
            info.AddValue("FromEmail", this.FromEmail);
        }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string From { get; set; }
        public List<string> To { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Uses the short date, a space and the short time, both in the current culture. Assigning
        /// to it does nothing.
        /// </summary>
        public string TimeString { 
            get
            {
                return Time.ToShortDateString() + " " + Time.ToShortTimeString();
            }
            set
            {

            }
        }
        public bool Seen { get; set; }
        public bool Outgoing { get; set; }
        public string FromDisplay { get; set; }
        public string FromEmail { get; set; }
        public string ToDisplay { get; set; }
    }
}
