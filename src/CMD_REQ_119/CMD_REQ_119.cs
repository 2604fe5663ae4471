/*
 * A protobuf-net message whose only field is a boolean flag under tag 1, plus a store for unknown
 * fields.
 */
namespace CMD_REQ_119
{
    /// <summary>Asks for the server's copy of the role.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_119")]
    public class CMD_REQ_119 : global::ProtoBuf.IExtensible
    {
        private bool _valid = default(bool);
        /// <summary>
        /// False is the DefaultValue and is not written, so a request with valid false has an empty
        /// body. True goes out as varint 1.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"valid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool valid
        {
            get { return _valid; }
            set { _valid = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
