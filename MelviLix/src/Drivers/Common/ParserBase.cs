using System;
using System.Threading.Tasks;
using MelviLix.Log.Data;

namespace MelviLix.Drivers.Common;

/// <summary>
/// ParserBase to handle building a packet for serial communication
/// </summary>
public abstract class ParserBase
{
    private readonly byte[] mBuffer;
    private int mBufferIndex;


    /// <summary>
    /// Whether to allow debug messages to be sent
    /// </summary>
    public virtual bool WriteDebugEnabled => true;

    /// <summary>
    /// The option to check start bytes
    /// </summary>
    public virtual bool CheckStartBytes => false;

    /// <summary>
    /// Bytes that should be in the start of the packet
    /// </summary>
    public virtual byte[] StartBytes => [];

    protected ParserBase()
    {
        mBuffer = new byte[0x10000];
        mBufferIndex = 0;
    }

    protected ParserBase(int bufferSize)
    {
        mBuffer = new byte[bufferSize];
        mBufferIndex = 0;
    }

    /// <summary>
    /// Array of bytes to parse until we reach a complete packet, then send it to the driver
    /// </summary>
    /// <remarks>The index is always at the end of the current valid bytes.</remarks>
    public virtual async Task ParseAsync(DriverBaseParser driver, byte[] buffer, int len)
    {
        for (var i = 0; i < len; i++)
        {
            mBuffer[mBufferIndex] = buffer[i];
            var dataLen = mBufferIndex + 1;
            if (CheckStartBytes && !IsCommandStart(mBuffer, dataLen))
            {
                ResetBuffer();
                continue;
            }

            if (IsCommandComplete(mBuffer, dataLen))
            {
                // Check if the data is a valid command (TCP)
                var last = GetLastValidCommandBytes();

                var data = last.Length > 0
                    ? new byte[last.Length]
                    : new byte[dataLen];

                if (last.Length > 0)
                {
                    Array.Copy(last, data, last.Length);
                }
                else
                {
                    Array.Copy(mBuffer, data, dataLen);
                }

                if (WriteDebugEnabled)
                {
                    driver.NodeObject?.WriteDebug(DebugLogSourceType.Read, "Receive", data, driver.DebugEncoding);
                }

                await driver.OnReceiveAsync(data);
                ResetBuffer();
                continue;
            }

            // Add to the buffer
            mBufferIndex++;
            if (mBufferIndex > mBuffer.Length - 1)
            {
                ResetBuffer();
                driver.NodeObject?.DebugException("ParserBase: Buffer overrun.");
            }
        }
    }

    /// <summary>
    /// Set the data index to 0.
    /// </summary>
    public virtual void ResetBuffer()
    {
        mBufferIndex = 0;
    }

    /// <summary>
    /// If we are checking start bytes, check if they are here before assuming we have not started
    /// </summary>
    public bool IsCommandStart(byte[] buffer, int length)
    {
        if (length < StartBytes.Length)
        {
            for (var j = 0; j < length; j++)
            {
                if (buffer[j] != StartBytes[j])
                    return false;
            }
            return true;
        }

        var count = 0;
        for (var i = 0; i < StartBytes.Length; i++)
        {
            if (buffer[i] == StartBytes[i])
            {
                count++;
            }
        }

        return count == StartBytes.Length;
    }
    /// <summary>
    /// Should return true once we have reached the end of a valid packet
    /// </summary>
    public virtual bool IsCommandComplete(byte[] buffer, int length)
    {
        return false;
    }

    /// <summary>
    /// Returns the buffer of the last valid command.
    /// We use this to throw away garbage characters (usually caused by flow control)
    /// </summary>
    public virtual byte[] GetLastValidCommandBytes()
    {
        return [];
    }

    /// <summary>
    /// Check the end of the buffer to see if it's "equal" to endBuffer
    /// </summary>
    public bool EndsWith(byte[] buffer, byte[] endBuffer, int length)
    {
        if (length < endBuffer.Length)
            return false;
        var count = 0;
        for (var i = 0; i < endBuffer.Length; i++)
        {
            if (buffer[length - 1 - i] == endBuffer[endBuffer.Length - 1 - i])
            {
                count++;
            }
        }
        return count == endBuffer.Length;
    }
}
