/*
 * Protobuf-net message contract CMD_REQ_100 with seven optional fields: bindAccount, macAdd,
 * operateKey and sign as strings, and serverId, partnerId and unixTime as signed ints. Tags 1 to 7
 * fix each field's place on the wire. Changing a tag or a DataFormat breaks compatibility with any
 * peer that reads this contract.
 */
namespace CMD_REQ_100
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_REQ_100")]
    public class CMD_REQ_100 : global::ProtoBuf.IExtensible
    {
        public CMD_REQ_100() { }

        private string _bindAccount = "";
        /// <summary>
        /// IsRequired is false and DefaultValue is an empty string, so protobuf-net omits this
        /// field when it is empty. A reader that finds it absent never calls the setter and keeps
        /// the initial empty string rather than null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"bindAccount", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bindAccount
        {
            get { return _bindAccount; }
            set { _bindAccount = value; }
        }
        private int _serverId = default(int);
        /// <summary>
        /// ZigZag writes the int as a sint32 varint, so small negative values stay a byte or two
        /// long. The peer must also decode tag 2 as signed ZigZag.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"serverId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int serverId
        {
            get { return _serverId; }
            set { _serverId = value; }
        }
        private int _partnerId = default(int);
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"partnerId", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int partnerId
        {
            get { return _partnerId; }
            set { _partnerId = value; }
        }
        private string _macAdd = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"macAdd", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string macAdd
        {
            get { return _macAdd; }
            set { _macAdd = value; }
        }
        private string _operateKey = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"operateKey", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string operateKey
        {
            get { return _operateKey; }
            set { _operateKey = value; }
        }
        private int _unixTime = default(int);
        /// <summary>
        /// unixTime is a 32-bit int, so it can hold values only up to 2147483647. A value of 0
        /// matches the DefaultValue and is left off the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"unixTime", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int unixTime
        {
            get { return _unixTime; }
            set { _unixTime = value; }
        }
        private string _sign = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"sign", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
        /// <summary>
        /// Holds fields read from the wire whose tags this class does not declare, so they can be
        /// written back out. GetExtensionObject creates it only when createIfMissing is true.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
