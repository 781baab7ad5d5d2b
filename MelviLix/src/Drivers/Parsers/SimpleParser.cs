/*
 * Parser with no framing: every read counts as complete, and ParseAsync copies the first len bytes
 * into a new array and hands them straight to the driver. ResetBuffer does nothing because no data
 * is kept between calls.
 */
using System;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;

namespace MelviLix.Drivers.Parsers
{
    public class SimpleParser : ParserBase
    {
        public override async Task ParseAsync(DriverBaseParser driver, byte[] buffer, int len)
        {
            var data = new byte[len];
            Array.Copy(buffer, data, len);
            await driver.OnReceiveAsync(data);
        }
        public override void ResetBuffer()
        {

        }

        public override bool IsCommandComplete(byte[] buffer, int length)
        {
            return true;
        }
    }
}
