/*
 * Protobuf-net contract CMD_REQ_106 carrying type, a 64-bit mailId, an isAll flag and operate, at
 * tags 1 to 4.
 */
namespace CMD_REQ_106
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_106")]
    public class CMD_REQ_106 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_106() { }

        private int _type = default(int);
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        private long _mailId = default(long);
        /// <summary>
        /// mailId is a long in ZigZag format, so it travels as a sint64 varint. A peer reading tag
        /// 2 as a 32-bit or unsigned value would misread it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"mailId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(long))]
        public long mailId
        {
            get { return _mailId; }
            set { _mailId = value; }
        }
        private bool _isAll = default(bool);
        /// <summary>
        /// isAll false is the default and is dropped from the output. A receiver cannot tell an
        /// explicit false from a missing field.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"isAll", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool isAll
        {
            get { return _isAll; }
            set { _isAll = value; }
        }
        private int _operate = default(int);
        /// <summary>
        /// operate is tag 4 and is ZigZag encoded like type. A value of 0 is omitted, matching the
        /// DefaultValue.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"operate", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int operate
        {
            get { return _operate; }
            set { _operate = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
