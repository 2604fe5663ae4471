/*
 * A protobuf-net message whose only field is a role id under tag 1, as a plain varint.
 */
namespace CMD_RES_107
{
    /// <summary>Reply to 107: the role a friend request went to.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_107")]
    public class CMD_RES_107 : global::ProtoBuf.IExtensible
    {
        private int _roleId = default(int);
        /// <summary>
        /// TwosComplement varint, so a negative id would cost ten bytes. An id of 0 is omitted and
        /// reads as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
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
