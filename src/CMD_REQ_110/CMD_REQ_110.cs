/*
 * Protobuf-net contract CMD_REQ_110 holding a repeated bool list named valid at tag 1.
 */
namespace CMD_REQ_110
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_110")]
    public class CMD_REQ_110 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_110() { }

        /// <summary>
        /// The readonly list is created once per instance and filled in place by protobuf-net. An
        /// empty list produces no bytes for tag 1, and each entry is a separately tagged varint.
        /// </summary>
        private readonly global::System.Collections.Generic.List<bool> _valid = new global::System.Collections.Generic.List<bool>();
        [global::ProtoBuf.ProtoMember(1, Name = @"valid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<bool> valid
        {
            get { return _valid; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
