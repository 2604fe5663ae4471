/*
 * Defines one protobuf-net message class per namespace, each named after a numeric code also found
 * in CommandID, for example CMD_RES_117 with FRIEND_RANK_GET = 117. Each class maps its properties
 * to protobuf tag numbers through ProtoMember attributes. Scalars are serialized as varints and
 * lists as repeated fields. Nested records such as PropInfo, FriendInfo and LoginInfo come from
 * common.Common_Base. Every class also keeps an extension object, so fields it does not declare
 * survive a read-then-write round trip. Warnings 1591 (missing XML doc comment) and 0612 (use of
 * an obsolete member) are silenced for the whole block and restored at the end.
 */
#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::ProtoBuf;
using System;
using System.Collections.Generic;
namespace CMD_RES_111
{
  /// <summary>
  /// Carries a list of PropInfo records under tag 1 and a capacity number under tag 2. The contract
  /// name fixes the message name protobuf-net reports, independent of the CLR namespace.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_111")]
  [global::System.SerializableAttribute]
  public class CMD_RES_111 : global::ProtoBuf.IExtensible
  {
    
    /// <summary>
    /// The list is readonly and has only a getter, so it is never null. protobuf-net fills it by
    /// adding each decoded PropInfo to this same instance. An empty list writes nothing at all for
    /// tag 1.
    /// </summary>
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.PropInfo> _propList = new global::System.Collections.Generic.List<global::common.Common_Base.PropInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"propList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<common.Common_Base.PropInfo> propList
    {
      get { return _propList; }
    }
  
    /// <summary>
    /// Because DefaultValue matches the initializer, a value of 0 is not written. A reader
    /// therefore cannot tell "sent as 0" from "not sent", and both leave maxCapacity at 0.
    /// </summary>
    private int _maxCapacity = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"maxCapacity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int maxCapacity
    {
      get { return _maxCapacity; }
      set { _maxCapacity = value; }
    }
    /// <summary>
    /// Created only when protobuf-net asks with createIfMissing true. It stores fields with unknown
    /// tags that were read, and writes them back out on the next serialization.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_112
{
  /// <summary>
  /// Same PropInfo list shape as CMD_RES_111, but tag 2 is a bool flag instead of a capacity.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_112")]
  [global::System.SerializableAttribute]
  public class CMD_RES_112 : global::ProtoBuf.IExtensible
  {
    
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.PropInfo> _propList = new global::System.Collections.Generic.List<global::common.Common_Base.PropInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"propList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<common.Common_Base.PropInfo> propList
    {
      get { return _propList; }
    }
  
    /// <summary>
    /// A false value matches the default and is omitted on write, so only true ever appears on the
    /// wire.
    /// </summary>
    private bool _valid = default(bool);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"valid", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(bool))]
    public bool valid
    {
      get { return _valid; }
      set { _valid = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_113
{
  /// <summary>
  /// Carries a single result code under tag 1.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_113")]
  [global::System.SerializableAttribute]
  public class CMD_RES_113 : global::ProtoBuf.IExtensible
  {
    
    /// <summary>
    /// TwosComplement encodes the int as a plain varint. A result of 5 takes one byte, but any
    /// negative value such as -1 is sign-extended to 64 bits and takes ten bytes.
    /// </summary>
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_114
{
  /// <summary>
  /// Pairs a result code with an optional FriendInfo record.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_114")]
  [global::System.SerializableAttribute]
  public class CMD_RES_114 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    
    /// <summary>
    /// The default is null, and a null record is not written. After reading a message without tag
    /// 2, friendInfo stays null, so callers must check it before use.
    /// </summary>
    private global::common.Common_Base.FriendInfo _friendInfo = default(global::common.Common_Base.FriendInfo);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"friendInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(global::common.Common_Base.FriendInfo))]
    public global::common.Common_Base.FriendInfo friendInfo
    {
      get { return _friendInfo; }
      set { _friendInfo = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_115
{
  /// <summary>
  /// Carries a single result code under tag 1.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_115")]
  [global::System.SerializableAttribute]
  public class CMD_RES_115 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_116
{
  /// <summary>
  /// Pairs a result code with a roleId. Both are omitted on the wire when 0.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_116")]
  [global::System.SerializableAttribute]
  public class CMD_RES_116 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    
    private int _roleId = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"roleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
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
namespace CMD_RES_117
{
  /// <summary>
  /// Returns a result code, a list of GameLevelFriendInfo records under tag 2 and a gameId under
  /// tag 3.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_117")]
  [global::System.SerializableAttribute]
  public class CMD_RES_117 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.GameLevelFriendInfo> _friendList = new global::System.Collections.Generic.List<global::common.Common_Base.GameLevelFriendInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"friendList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.GameLevelFriendInfo> friendList
    {
      get { return _friendList; }
    }
  
    /// <summary>
    /// A gameId of 0 is indistinguishable from an absent one after reading.
    /// </summary>
    private int _gameId = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int gameId
    {
      get { return _gameId; }
      set { _gameId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_118
{
  /// <summary>
  /// Holds only a list of int identifiers under tag 1.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_118")]
  [global::System.SerializableAttribute]
  public class CMD_RES_118 : global::ProtoBuf.IExtensible
  {
    
    /// <summary>
    /// Without IsPacked, each element is written with its own key. For [3, 7] that is key byte, 3,
    /// key byte, 7, so four bytes. Elements keep their order.
    /// </summary>
    private readonly global::System.Collections.Generic.List<int> _notifyIds = new global::System.Collections.Generic.List<int>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"notifyIds", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<int> notifyIds
    {
      get { return _notifyIds; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_119
{
  /// <summary>
  /// Bundles a LoginInfo record with five lists: props, game level info, RmbBuyInfo, DayMallBuyInfo
  /// and DayUserBuyInfo. Each list has its own tag from 2 to 6.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_119")]
  [global::System.SerializableAttribute]
  public class CMD_RES_119 : global::ProtoBuf.IExtensible
  {
    
    /// <summary>
    /// A reference type with a null default, so it stays null when tag 1 is absent. The five lists,
    /// by contrast, are always present and may simply be empty.
    /// </summary>
    private global::common.Common_Base.LoginInfo _roleInfo = default(global::common.Common_Base.LoginInfo);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"roleInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(global::common.Common_Base.LoginInfo))]
    public global::common.Common_Base.LoginInfo roleInfo
    {
      get { return _roleInfo; }
      set { _roleInfo = value; }
    }
    
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.PropInfo> _props = new global::System.Collections.Generic.List<global::common.Common_Base.PropInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"props", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.PropInfo> props
    {
      get { return _props; }
    }
  
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.GameLevelInfo> _gameInfo = new global::System.Collections.Generic.List<global::common.Common_Base.GameLevelInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(3, Name=@"gameInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.GameLevelInfo> gameInfo
    {
      get { return _gameInfo; }
    }
  
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.RmbBuyInfo> _rmbBuyInfo = new global::System.Collections.Generic.List<global::common.Common_Base.RmbBuyInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"rmbBuyInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.RmbBuyInfo> rmbBuyInfo
    {
      get { return _rmbBuyInfo; }
    }
  
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.DayMallBuyInfo> _mallBuyInfos = new global::System.Collections.Generic.List<global::common.Common_Base.DayMallBuyInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(5, Name=@"mallBuyInfos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.DayMallBuyInfo> mallBuyInfos
    {
      get { return _mallBuyInfos; }
    }
  
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.DayUserBuyInfo> _userBuyInfos = new global::System.Collections.Generic.List<global::common.Common_Base.DayUserBuyInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(6, Name=@"userBuyInfos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.DayUserBuyInfo> userBuyInfos
    {
      get { return _userBuyInfos; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_120
{
  /// <summary>
  /// Carries a single result code under tag 1.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_120")]
  [global::System.SerializableAttribute]
  public class CMD_RES_120 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_121
{
  /// <summary>
  /// Holds a RoleBaseInfo list plus a bool under tag 2 that is written only when true.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_121")]
  [global::System.SerializableAttribute]
  public class CMD_RES_121 : global::ProtoBuf.IExtensible
  {
    
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.RoleBaseInfo> _friends = new global::System.Collections.Generic.List<global::common.Common_Base.RoleBaseInfo>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"friends", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.RoleBaseInfo> friends
    {
      get { return _friends; }
    }
  
    private bool _valid = default(bool);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"valid", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(bool))]
    public bool valid
    {
      get { return _valid; }
      set { _valid = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_124
{
  /// <summary>
  /// Holds three ints: score, expireTime and index. Each is omitted on write when 0.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_124")]
  [global::System.SerializableAttribute]
  public class CMD_RES_124 : global::ProtoBuf.IExtensible
  {
    
    private int _score = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"score", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    
    /// <summary>
    /// The unit of expireTime is not defined here. Zero and "missing" read back alike.
    /// </summary>
    private int _expireTime = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"expireTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int expireTime
    {
      get { return _expireTime; }
      set { _expireTime = value; }
    }
    
    private int _index = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"index", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int index
    {
      get { return _index; }
      set { _index = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_125
{
  /// <summary>
  /// Pairs a result code with an index. Both are omitted when 0.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_125")]
  [global::System.SerializableAttribute]
  public class CMD_RES_125 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    
    private int _index = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"index", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int index
    {
      get { return _index; }
      set { _index = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_126
{
  /// <summary>
  /// Holds a WeekBossRank list with a bool and an int.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_126")]
  [global::System.SerializableAttribute]
  public class CMD_RES_126 : global::ProtoBuf.IExtensible
  {
    
    private readonly global::System.Collections.Generic.List<global::common.Common_Base.WeekBossRank> _rankList = new global::System.Collections.Generic.List<global::common.Common_Base.WeekBossRank>();
    [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"rankList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::common.Common_Base.WeekBossRank> rankList
    {
      get { return _rankList; }
    }
  
    /// <summary>
    /// canGet is declared second but uses tag 3, while expireTime below uses tag 2. Wire identity
    /// comes from the tag number, not declaration order, so reordering these properties changes
    /// nothing, but swapping their tags would break compatibility.
    /// </summary>
    private bool _canGet = default(bool);
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"canGet", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(bool))]
    public bool canGet
    {
      get { return _canGet; }
      set { _canGet = value; }
    }
    
    private int _expireTime = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"expireTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int expireTime
    {
      get { return _expireTime; }
      set { _expireTime = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_127
{
  /// <summary>
  /// Carries a single result code under tag 1.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_127")]
  [global::System.SerializableAttribute]
  public class CMD_RES_127 : global::ProtoBuf.IExtensible
  {
    
    private int _result = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int result
    {
      get { return _result; }
      set { _result = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_RES_999
{
  /// <summary>
  /// Holds a single bool under tag 1, alongside TEST_INTERNET = 999 in CommandID. It is written
  /// only when true.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_RES_999")]
  [global::System.SerializableAttribute]
  public class CMD_RES_999 : global::ProtoBuf.IExtensible
  {
    
    private bool _valid = default(bool);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"valid", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(bool))]
    public bool valid
    {
      get { return _valid; }
      set { _valid = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
namespace CMD_SYS_99
{
  /// <summary>
  /// Holds one int under tag 1. Unlike every other field in this file, that field is marked
  /// required.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"CMD_SYS_99")]
  [global::System.SerializableAttribute]
  public class CMD_SYS_99 : global::ProtoBuf.IExtensible
  {
    
    /// <summary>
    /// IsRequired = true and no DefaultValue mean operate is written even when it is 0. So a zero
    /// value still costs a key byte plus a value byte on the wire.
    /// </summary>
    private int _operate;
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"operate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int operate
    {
      get { return _operate; }
      set { _operate = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}

#endregion
#pragma warning restore 1591, 0612
