/*
 * A protobuf-net message with a plain varint type under tag 1 and a repeated list of mail records
 * under tag 2.
 */
namespace CMD_RES_106
{
    /// <summary>Reply to 106: the mails the operate removed; type 1 means it changed the friend list.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_106")]
    public class CMD_RES_106 : global::ProtoBuf.IExtensible
    {
        private int _type = default(int);
        /// <summary>
        /// A type of 0 is not sent and reads as 0, so only a nonzero type such as 1 appears on the
        /// wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Readonly, so protobuf-net appends each mail entry under tag 2 in order. If none are
        /// removed, the list stays empty rather than null.
        /// </summary>
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo> _mailReulst = new global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo>();
        [global::ProtoBuf.ProtoMember(2, Name = @"mailReulst", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo> mailReulst
        {
            get { return _mailReulst; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
