/*
 * A protobuf-net message with no fields; it serializes to an empty body unless unknown fields were
 * kept.
 */
namespace CMD_REQ_127
{
    /// <summary>Claims the weekly boss award.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_127")]
    public class CMD_REQ_127 : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
