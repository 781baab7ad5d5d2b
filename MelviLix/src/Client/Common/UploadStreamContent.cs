/*
 * Wraps a caller's stream as an HTTP request body typed application/octet-stream, copied to the
 * wire from the stream's current position. Content-Length is set in the constructor only when the
 * stream can seek, yet TryComputeLength always returns false.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MelviLix.Client.Common;

internal class UploadStreamContent : HttpContent
{
    private readonly Stream mUploadStream;
    private readonly long mLength;

    public UploadStreamContent(Stream actionOfStream)
    {
        mUploadStream = actionOfStream;
        mLength = mUploadStream.CanSeek ? mUploadStream.Length : 0;

        Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

        if (mUploadStream.CanSeek) Headers.ContentLength = mUploadStream.Length;
    }

    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context)
    {
        return mUploadStream.CopyToAsync(stream);
    }

    protected override bool TryComputeLength(out long length)
    {
        length = mLength;
        return false;
    }
}
