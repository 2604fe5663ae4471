/*
 * Protobuf-net contract CMD_REQ_108 carrying a repeated list of signed ints, roleIds, at tag 1.
 */
namespace CMD_REQ_108
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_108")]
    public class CMD_REQ_108 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_108() { }

        /// <summary>
        /// The list is readonly and has no setter, so protobuf-net fills it in place during
        /// deserialization. Without IsPacked, each element is written with its own tag, and an
        /// empty list writes nothing.
        /// </summary>
        private readonly global::System.Collections.Generic.List<int> _roleIds = new global::System.Collections.Generic.List<int>();
        [global::ProtoBuf.ProtoMember(1, Name = @"roleIds", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public global::System.Collections.Generic.List<int> roleIds
        {
            get { return _roleIds; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
