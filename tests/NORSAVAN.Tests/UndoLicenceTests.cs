using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using BrideRia.Data;
using MelviLix.Helpers;
using MelviLix.Log.Undo;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using Xunit;

namespace NORSAVAN.Tests;

[Serializable]
public class UndoRoom : NodeBase
{
    public UndoRoom() { }
    protected UndoRoom(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [SettingInfo] public string Label { get; set; }
}

public class UndoLicenceTests
{
    /// <summary>Root, folder F with the rooms A, B, C, and folder G with X and Y.</summary>
    private static NodeHost MakeTree()
    {
        var root = new NodeHost { Name = "", NodeObject = new UndoRoom() };
        var f = root.AddSubnode("F", new UndoRoom());
        foreach (var name in new[] { "A", "B", "C" }) f.AddSubnode(name, new UndoRoom { Label = name });
        var g = root.AddSubnode("G", new UndoRoom());
        foreach (var name in new[] { "X", "Y" }) g.AddSubnode(name, new UndoRoom { Label = name });
        return root;
    }

    private static string Show(NodeHost root) => string.Join(" ", root.Skip(1).Select(n => n.Path));

    // The configurator's edits undone and redone.
    [Fact]
    public void UndoAndRedoReplayRenameMoveDeleteAndAdd()
    {
        var root = MakeTree();
        var undo = new UndoRedo(root);
        var start = Show(root);

        root.GetNode("F\\A", true).Rename("A2");
        undo.ConfigurationChanged(new ActionRename { OldPath = "F\\A", NewPath = "F\\A2", OldName = "A", NewName = "A2" });
        root.GetNode("F\\C", true).Move("F", 0);
        undo.ConfigurationChanged(new ActionMove { ObjectPath = "F\\C", OldIndex = 2, NewIndex = 0 });
        var b = root.GetNode("F\\B", true);
        var delete = new ActionDelete { ObjectPath = "F\\B", ParentPath = "F", Name = "B", Index = b.Parent.GetIndexOf(b), Object = (NodeHost)ByteArrayUtil.GetObjectClone(b) };
        b.Remove();
        undo.ConfigurationChanged(delete);
        var d = root.GetNode("G", true).AddSubnode("D", new UndoRoom());
        undo.ConfigurationChanged(new ActionAdd { ParentPath = "G", Path = "G\\D", Name = "D", Object = (NodeHost)ByteArrayUtil.GetObjectClone(d) });
        var edited = Show(root);

        Assert.Equal("F F\\C F\\A2 G G\\X G\\Y G\\D", edited);
        Assert.StartsWith("Add (Path: G\\D", undo.GetUndoText());
        while (undo.Undo() != null) { }
        Assert.Equal(start, Show(root));
        Assert.StartsWith("Rename (Path: F\\A", undo.GetRedoText());
        Assert.IsType<UndoRoom>(root.GetNode("F\\B", true).NodeObject);
        while (undo.Redo() != null) { }
        Assert.Equal(edited, Show(root));
        Assert.Equal("", undo.GetRedoText());
    }

    [Fact]
    public void RedoOfADropPutsTheNodeAtTheEndOfTheTargetAgain()
    {
        var root = MakeTree();
        var undo = new UndoRedo(root);

        // NodeTreeView drops a node at the end of the target node.
        root.GetNode("F\\A", true).Move("G", -1);
        undo.ConfigurationChanged(new ActionDrop { OldPath = "F\\A", NewPath = "G\\A", OldIndex = 0 });
        var dropped = Show(root);
        undo.Undo();
        var undone = Show(root);
        undo.Redo();

        Assert.Equal("F F\\B F\\C G G\\X G\\Y G\\A", dropped);
        Assert.Equal("F F\\A F\\B F\\C G G\\X G\\Y", undone);
        Assert.Equal(dropped, Show(root));
    }

    [Fact]
    public void UndoBufferForgetsTheOldestBeyondItsSizeAndANewEditDropsTheRedo()
    {
        var buffer = new UndoBuffer { MaxBufferCount = 2 };
        buffer.Do(new ActionMove { ObjectPath = "1" });
        buffer.Do(new ActionMove { ObjectPath = "2" });
        buffer.Do(new ActionMove { ObjectPath = "3" });

        Assert.Equal("3", ((ActionMove)buffer.Undo()).ObjectPath);
        Assert.Equal("2", ((ActionMove)buffer.Undo()).ObjectPath);
        Assert.False(buffer.CanUndo);

        buffer.Redo();
        buffer.Do(new ActionMove { ObjectPath = "4" });
        Assert.False(buffer.CanRedo);
        Assert.Equal("", buffer.GetRedoText());
        Assert.Equal("Move (Path: 4, Index: 0).", buffer.GetUndoText());
    }

    // The licence status of a controller's configuration.
    [Fact]
    public void AnUnregisteredLicenceCountsTheTreeAndAsksForRegistration()
    {
        var licence = new License2();

        licence.VerifyLicense(MakeTree());

        Assert.Equal(License2Status.NotRegistered, licence.LicenseStatus);
        Assert.Equal(8, licence.NodeCount);
        Assert.Equal(0, licence.UserCount);
        Assert.Equal("Not Registered (0/1 Users)", licence.LicenseStatusText);
        Assert.Equal("Please register the controller and receive a FREE license.", licence.LicenseMessage);
    }

    [Fact]
    public void RevokedForgedAndForeignSignedLicencesNeverPass()
    {
        License2 Make(byte[] signature) => new License2 { ID = 12, Username = "owner", MachineID = "m1", LicensedMachineID = "m1", LicensedUsers = 10, Signature = signature };
        var revoked = Make(null);
        var forged = Make(new byte[128]);
        var empty = Make(new byte[0]);
        var foreign = Make(null);
        using (var rsa = new RSACryptoServiceProvider(1024))
        {
            foreign.Signature = rsa.SignData(foreign.ComputeHash(), SHA1.Create());
        }

        foreach (var licence in new[] { revoked, forged, empty, foreign }) licence.VerifyLicense(MakeTree());

        Assert.Equal(License2Status.Revoked, revoked.LicenseStatus);
        Assert.Equal("The license for this controller was revoked.", revoked.LicenseMessage);
        Assert.Equal(License2Status.SignatureError, forged.LicenseStatus);
        Assert.Equal(License2Status.SignatureError, empty.LicenseStatus);
        Assert.Equal(License2Status.SignatureError, foreign.LicenseStatus);
        Assert.Equal("Signature Error", foreign.LicenseStatusText);
        Assert.False(foreign.CheckSignature());
    }
}
