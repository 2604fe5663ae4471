/*
 * A protobuf-net message whose only field is a repeated list of mail records under tag 1.
 */
namespace CMD_RES_104
{
    /// <summary>Reply to 104: the mailbox.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_104")]
    public class CMD_RES_104 : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Readonly and created with the message, so deserializing appends into it. A reply with no
        /// mails reads as an empty list, not null.
        /// </summary>
        private readonly global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo> _mailList = new global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo>();
        [global::ProtoBuf.ProtoMember(1, Name = @"mailList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<global::common.Common_Base.RoleMailInfo> mailList
        {
            get { return _mailList; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
