/*
 * Protobuf-net contract CMD_REQ_101 carrying one optional string, nickname, at tag 1.
 */
namespace CMD_REQ_101
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_101")]
    public class CMD_REQ_101 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_101() { }

        private string _nickname = "";
        /// <summary>
        /// An empty nickname equals the DefaultValue and is not serialized, so the receiver sees it
        /// as absent and keeps its own empty default.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"nickname", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
