/*
 * A protobuf-net message with no fields, only the unknown-field store, so its body is empty.
 */
namespace CMD_REQ_126
{
    /// <summary>Asks for the weekly boss medal ranking.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_126")]
    public class CMD_REQ_126 : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
