/*
 * Protobuf-net contract CMD_REQ_105 with three optional fields: type and roleId as ZigZag-encoded
 * ints, and the bool isAll.
 */
namespace CMD_REQ_105
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_105")]
    public class CMD_REQ_105 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_105() { }

        private int _type = default(int);
        /// <summary>
        /// Fields equal to their DefaultValue are not written. An instance with type 0, roleId 0
        /// and isAll false serializes to zero bytes apart from any kept extension data.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        private int _roleId = default(int);
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private bool _isAll = default(bool);
        /// <summary>
        /// A bool in protobuf-net's Default format is a one-byte varint. false is the default and
        /// is skipped, so only true is actually sent.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"isAll", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool isAll
        {
            get { return _isAll; }
            set { _isAll = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Fields with tags not declared above land here when deserializing and are written out
        /// again on serialize.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
