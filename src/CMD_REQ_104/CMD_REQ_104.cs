/*
 * Protobuf-net contract CMD_REQ_104 holding a single signed int named type at tag 1.
 */
namespace CMD_REQ_104
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_104")]
    public class CMD_REQ_104 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_104() { }

        private int _type = default(int);
        /// <summary>
        /// A type of 0 is omitted on the wire as the default. Other values are ZigZag varints, so
        /// the peer must decode tag 1 as signed.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
