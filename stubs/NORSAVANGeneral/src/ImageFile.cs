// STAND-IN for the NORSAVANGeneral plugin: an image in the media folders ("General\Files\Images"),
// the type the configurator's image editor imports files as; on the controller its picture is a
// file in the node's data folder.
using System.IO;
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Image", Icon = "ImageFile", Movable = true, Info = "A picture that values and controls show.",
    Parents = "NORSAVANGeneral.Media, NORSAVANGeneral")]
public class ImageFile : NodeBase, IMediaFile
{
    public ImageFile() { }
    public ImageFile(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    /// <summary>Path of the node when its picture was last stored.</summary>
    public string Path { get; set; }

    // The data folder follows the node's Guid, so a rename or move keeps the file where it is.
    private string FileName => System.IO.Path.Combine(Host.DataPath, "image");

    public void SetDataFile(Stream ms) => NodeBaseData.SetDataFile(FileName, ms);

    public Stream GetDataFile() => NodeBaseData.GetDataFile(FileName);

    public void DeleteDataFile() => NodeBaseData.DeleteDataFile(FileName);

    public void MoveData(string path)
    {
    }
}
