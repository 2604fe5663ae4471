/*
 * A protobuf-net message with two plain varint ints under tags 1 and 2, plus a store for unknown
 * fields.
 */
namespace CMD_RES_100
{
    /// <summary>Reply to 100: the role bound to this connection (0 keeps the local id), and the lowest client version the server accepts (above 1 blocks this client).</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_100")]
    public class CMD_RES_100 : global::ProtoBuf.IExtensible
    {
        private int _roleId = default(int);
        /// <summary>
        /// TwosComplement is a plain varint: a negative value would take ten bytes. A roleId of 0
        /// is not sent and reads as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int roleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }
        private int _minVersion = default(int);
        /// <summary>
        /// A missing minVersion reads as 0, which is not above 1, so an absent field does not block
        /// this client.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"minVersion", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int minVersion
        {
            get { return _minVersion; }
            set { _minVersion = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
