/*
 * Protobuf-net contract CMD_REQ_113 with a signed int level at tag 1 and a repeated signed int
 * list, useProps, at tag 2.
 */
namespace CMD_REQ_113
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_113")]
    public class CMD_REQ_113 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_113() { }

        private int _level = default(int);
        /// <summary>
        /// A level of 0 is the default and is omitted. Other values are ZigZag varints.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }
        /// <summary>
        /// useProps has no setter, so deserializing appends to this list. Elements are not packed,
        /// each carries tag 2, and an empty list adds nothing to the message.
        /// </summary>
        private readonly global::System.Collections.Generic.List<int> _useProps = new global::System.Collections.Generic.List<int>();
        [global::ProtoBuf.ProtoMember(2, Name = @"useProps", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public global::System.Collections.Generic.List<int> useProps
        {
            get { return _useProps; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
