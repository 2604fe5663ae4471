/*
 * Protobuf-net contract CMD_REQ_111 carrying a single optional bool named valid at tag 1.
 */
namespace CMD_REQ_111
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_111")]
    public class CMD_REQ_111 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_111() { }

        private bool _valid = default(bool);
        /// <summary>
        /// false matches the DefaultValue and is not sent, so only a true valid appears on the
        /// wire. A missing field reads back as false.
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
