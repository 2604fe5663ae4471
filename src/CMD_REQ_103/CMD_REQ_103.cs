/*
 * Protobuf-net contract CMD_REQ_103 whose only field is a signed int named operate, at tag 1.
 */
namespace CMD_REQ_103
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_103")]
    public class CMD_REQ_103 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_103() { }

        private int _operate = default(int);
        /// <summary>
        /// The value 0 is never sent because it matches DefaultValue. Any other value, including
        /// negatives, is ZigZag encoded.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"operate", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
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
