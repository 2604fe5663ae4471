/*
 * A protobuf-net message whose only field is the world id under tag 1, plus a store for unknown
 * fields.
 */
namespace CMD_REQ_121
{
    /// <summary>Asks which friends helped open this world.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_121")]
    public class CMD_REQ_121 : global::ProtoBuf.IExtensible
    {
        private int _sceneId = default(int);
        /// <summary>
        /// ZigZag varint. A scene id of 0 equals the DefaultValue and is left off the wire, so the
        /// body is then empty.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"sceneId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int sceneId
        {
            get { return _sceneId; }
            set { _sceneId = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
