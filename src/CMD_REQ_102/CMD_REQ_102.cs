/*
 * Protobuf-net contract CMD_REQ_102 carrying a single signed roleId at tag 1.
 */
namespace CMD_REQ_102
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_102")]
    public class CMD_REQ_102 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_102() { }

        private int _roleId = default(int);
        /// <summary>
        /// A roleId of 0 is the DefaultValue and is not written. The receiver therefore reads 0
        /// either way, and ZigZag keeps negative ids short.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
