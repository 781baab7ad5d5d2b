/*
 * Sends queued byte telegrams to one I2C address over an SMBus bus handle and, when an item asks
 * for it, reads back a one-byte reply. OpenAsync opens the bus by file name and keeps the handle
 * in mBusHandle, which every write, status read and reply read uses until CloseAsync releases it
 * and resets it to -1. Each WriteItemAsync writes the item, waits, then polls the bus status
 * register through ReadFromBusAsync. That poll either throws on a fault flag, returns early,
 * stores the reply in the item, or polls again.
 */
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Drivers.Helpers;
using MelviLix.Drivers.SendQueue;
using MelviLix.Log.Data;
using MelviLix.Node.Common;

namespace MelviLix.Drivers
{
    public abstract class BOSSMBusClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private readonly string mBusFileName;
        private readonly int mI2CAddress;
        /// <summary>
        /// -1 marks that no bus is open; CloseAsync only calls CloseBus when the handle differs
        /// from -1, so a second close does nothing.
        /// </summary>
        private int mBusHandle;
        /// <summary>
        /// Shared across the recursive polls of one item; WriteItemAsync resets it to zero before
        /// each write so retries never carry over between items.
        /// </summary>
        private int mNumberOfRetries;

        protected BOSSMBusClient(NodeBaseDevice device, string busFileName, int addressI2C) : base(device)
        {
            mDevice = device;
            mBusFileName = busFileName;
            mI2CAddress = addressI2C;
            mBusHandle = -1;
            mNumberOfRetries = 0;
        }

        protected override async Task OpenAsync()
        {
            mBusHandle = SMBusWrapper.OpenBus(mBusFileName);
            mDevice.WriteDebug(DebugLogSourceType.Info, "Bus opened.");
            await base.OpenAsync();
            ConnectionEstablished();
        }

        protected override async Task CloseAsync()
        {
            await base.CloseAsync();

            if (mBusHandle != -1)
            {
                SMBusWrapper.CloseBus(mBusHandle);
                mBusHandle = -1;

                mDevice.WriteDebug(DebugLogSourceType.Info, "Bus closed.");
            }
        }

        protected override async Task WriteItemAsync(QueueItem item, CancellationToken ct)
        {
            mNumberOfRetries = 0;
            var smbusItem = (SMBusQueueItem) item;

            mDevice.WriteDebug(DebugLogSourceType.Info, "Sending to bus (" + smbusItem.Name + ")", smbusItem.Data, DebugType.Bytes);

            var status = SMBusWrapper.WriteBytes(mBusHandle, mI2CAddress, smbusItem.Data, smbusItem.Data.Length);

            mDevice.WriteDebug(DebugLogSourceType.Info, "Write bytes returned with status " + status);

            // A negative status is treated as a failed write and reported to the device through
            // DeviceException.
            if (status < 0)
            {
                mDevice.DeviceException($"Write failed with code {status}", null);
            }

            // A 40 ms pause, cancellable through ct, separates the write from the first status
            // poll.
            await Task.Delay(40, ct);

            await ReadFromBusAsync(smbusItem);
        }

        private async Task ReadFromBusAsync(SMBusQueueItem item)
        {
            // Fault flags are checked in a fixed order: bus fault, overrun, frame error; the first
            // one set throws, so a later flag is never logged when an earlier one is present.
            var statusRegister = GetStatusRegister();

            if (statusRegister.BusFault)
            {
                mDevice.WriteDebug(DebugLogSourceType.Exception, "Bus fault");
                throw new System.Exception("Bus fault");
            }

            if (statusRegister.Overrun)
            {
                mDevice.WriteDebug(DebugLogSourceType.Exception, "Bus overrun.");
                throw new System.Exception("Bus overrun.");
            }

            if (statusRegister.FrameError)
            {
                mDevice.WriteDebug(DebugLogSourceType.Exception, "Bus frame error.");
                throw new System.Exception("Bus frame error.");
            }

            // Busy is only logged and does not stop the checks below, so a busy bus without a
            // valid reply ends up on the retry path when a response is needed.
            if (statusRegister.Busy)
            {
                mDevice.WriteDebug(DebugLogSourceType.Info, "Bus is busy. Trying again ...");
            }

            if (!item.RequiresResponse)
            {
                mDevice.WriteDebug(DebugLogSourceType.Info, "Sending completed. No need to read response.");
                return;
            }

            // A reply is read only when the status marks it valid and a telegram of one or two
            // bytes was received; one byte is read and stored in Response.
            if (statusRegister.ValidReply && (statusRegister.TelegramReceived1Byte || statusRegister.TelegramReceived2Bytes))
            {
                byte[] response = new byte[1];

                SMBusWrapper.ReadBytes(mBusHandle, mI2CAddress, response, response.Length);

                item.Response = response[0];

                mDevice.WriteDebug(DebugLogSourceType.Info, "Read from bus (" + item.Name + ")", response,DebugType.Bytes);
            }
            else
            {
                // Trace: the first poll runs with the counter at 0, and each miss increments it
                // before polling again, so polls run with 0 through 6 and the seventh consecutive
                // miss throws; 10 ms separates the polls.
                if (mNumberOfRetries > 5)
                {
                    mDevice.WriteDebug(DebugLogSourceType.Exception, "Number of retries exceeded 5.");
                    throw new System.Exception("Number of retries exceeded 5.");
                }

                mNumberOfRetries += 1;

                await Task.Delay(10);
                
                await ReadFromBusAsync(item);
            }
        }

        /// <summary>
        /// Reads the raw status byte for the current handle and wraps it in SMBusStatusRegister,
        /// whose flags ReadFromBusAsync tests; the raw value is logged as well.
        /// </summary>
        private SMBusStatusRegister GetStatusRegister()
        {
            var statusRegisterByte = SMBusWrapper.ReadStatusRegister(mBusHandle);
            var statusRegister = new SMBusStatusRegister((byte) statusRegisterByte);

            mDevice.WriteDebug(DebugLogSourceType.Info, "Status register: " + statusRegisterByte);

            return statusRegister;
        }
    }
}
