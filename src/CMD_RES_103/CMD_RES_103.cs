/*
 * A protobuf-net message with six plain varint ints under tags 1 to 6. A field left at 0 is not
 * sent and reads back as 0.
 */
namespace CMD_RES_103
{
    /// <summary>Reply to 103: the sign-in state after the operate that was asked for.</summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"CMD_RES_103")]
    public class CMD_RES_103 : global::ProtoBuf.IExtensible
    {
        private int _operate = default(int);
        /// <summary>
        /// Echoes the operate code: 0 query, 1 sign, 2 make-up. Because 0 is the default, a query's
        /// reply omits this tag and still reads as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"operate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int operate
        {
            get { return _operate; }
            set { _operate = value; }
        }
        private int _status = default(int);
        /// <summary>
        /// A status of 2 (SignContant.END) means signed today. A status of 0 reads the same whether
        /// the server sent it or not.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }
        private int _index = default(int);
        /// <summary>
        /// Tag 3 is a plain varint. It is omitted when 0, so a reader cannot tell an index of 0
        /// from a missing one.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"index", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int index
        {
            get { return _index; }
            set { _index = value; }
        }
        private int _remainMakeupCount = default(int);
        /// <summary>
        /// Tags 4 and 5 are separate counters. A count of 0 is never written and arrives as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"remainMakeupCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int remainMakeupCount
        {
            get { return _remainMakeupCount; }
            set { _remainMakeupCount = value; }
        }
        private int _makeupCount = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"makeupCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int makeupCount
        {
            get { return _makeupCount; }
            set { _makeupCount = value; }
        }
        private int _remainDays = default(int);
        /// <summary>
        /// Tag 6 is a plain varint. A value of 0 is left out of the reply, and a missing tag reads
        /// as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"remainDays", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int remainDays
        {
            get { return _remainDays; }
            set { _remainDays = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
