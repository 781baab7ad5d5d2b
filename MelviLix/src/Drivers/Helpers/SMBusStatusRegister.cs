/*
 * Decodes one status byte into eight flags, one per bit, from bit 7 (BusFault) down to bit 0
 * (TelegramReceived1Byte).
 */
namespace MelviLix.Drivers.Helpers;

internal class SMBusStatusRegister
{
    public SMBusStatusRegister(byte statusByte)
    {
        // Example: 0x0C (0000_1100) sets only ValidReply and ReplyInTime.
        BusFault = (statusByte & 0b1000_0000) > 0;
        Busy = (statusByte & 0b0100_0000) > 0;
        Overrun = (statusByte & 0b0010_0000) > 0;
        FrameError = (statusByte & 0b0001_0000) > 0;
        ValidReply = (statusByte & 0b0000_1000) > 0;
        ReplyInTime = (statusByte & 0b0000_0100) > 0;
        TelegramReceived2Bytes = (statusByte & 0b0000_0010) > 0;
        TelegramReceived1Byte = (statusByte & 0b0000_0001) > 0;
    }
    /// <summary>
    /// The setters let callers change flags after decoding, but the class has no way to turn the
    /// flags back into a byte.
    /// </summary>
    public bool BusFault { get; set; }
    public bool Busy { get; set; }
    public bool Overrun { get; set; }
    public bool FrameError { get; set; }
    public bool ValidReply { get; set; }
    public bool ReplyInTime { get; set; }
    public bool TelegramReceived2Bytes { get; set; }
    public bool TelegramReceived1Byte { get; set; }
}
