/*
 * Defines the protobuf-net record types nested inside CMD_RES_119: one LoginInfo with the role's
 * scalar state, and three small buyInfo records each pairing a base id with a count. All fields
 * are optional and follow one rule: a value equal to its DefaultValue is omitted on write, and an
 * absent field reads back as that default. Each type keeps an extension object, so unknown tags
 * are preserved and re-emitted. The same two warnings are silenced here and restored at the end.
 */
#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::ProtoBuf;
using System;
namespace common.Common_Base
{
  /// <summary>
  /// Holds thirteen optional fields tagged 1 to 13, each used once. Adding a field needs a new tag
  /// number so old and new readers still agree.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"LoginInfo")]
  [global::System.SerializableAttribute]
  public class LoginInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Declared long and written as a varint, so values beyond the int range survive. Negative
    /// values still cost ten bytes.
    /// </summary>
    private long _coins = default(long);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"coins", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(long))]
    public long coins
    {
      get { return _coins; }
      set { _coins = value; }
    }
    
    private int _rmb = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"rmb", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int rmb
    {
      get { return _rmb; }
      set { _rmb = value; }
    }
    
    private int _energy = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"energy", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int energy
    {
      get { return _energy; }
      set { _energy = value; }
    }
    
    private int _starCount = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"starCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int starCount
    {
      get { return _starCount; }
      set { _starCount = value; }
    }
    
    /// <summary>
    /// Uses tag 10 although it sits between tags 4 and 5. Its default is the empty string, so an
    /// empty starInfo is not written and a missing one reads back as "" rather than null.
    /// </summary>
    private string _starInfo = string.Empty;
    [global::ProtoBuf.ProtoMemberAttribute(10, IsRequired = false, Name=@"starInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string starInfo
    {
      get { return _starInfo; }
      set { _starInfo = value; }
    }
    
    private int _nextAddEnergyTime = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"nextAddEnergyTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int nextAddEnergyTime
    {
      get { return _nextAddEnergyTime; }
      set { _nextAddEnergyTime = value; }
    }
    
    private int _energyReceivedCount = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"energyReceivedCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int energyReceivedCount
    {
      get { return _energyReceivedCount; }
      set { _energyReceivedCount = value; }
    }
    
    private int _lastGameLevel = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = false, Name=@"lastGameLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int lastGameLevel
    {
      get { return _lastGameLevel; }
      set { _lastGameLevel = value; }
    }
    
    private int _currentSceneId = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"currentSceneId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int currentSceneId
    {
      get { return _currentSceneId; }
      set { _currentSceneId = value; }
    }
    
    /// <summary>
    /// Written only when true. A false flag and an absent flag read back the same.
    /// </summary>
    private bool _newGift = default(bool);
    [global::ProtoBuf.ProtoMemberAttribute(9, IsRequired = false, Name=@"newGift", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute(default(bool))]
    public bool newGift
    {
      get { return _newGift; }
      set { _newGift = value; }
    }
    
    /// <summary>
    /// The three todayBoss fields take tags 11 to 13. Each reads back as 0 when omitted.
    /// </summary>
    private int _todayBossCount = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(11, IsRequired = false, Name=@"todayBossCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int todayBossCount
    {
      get { return _todayBossCount; }
      set { _todayBossCount = value; }
    }
    
    private int _todayBossRewardIndex = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(12, IsRequired = false, Name=@"todayBossRewardIndex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int todayBossRewardIndex
    {
      get { return _todayBossRewardIndex; }
      set { _todayBossRewardIndex = value; }
    }
    
    private int _todayBossScore = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(13, IsRequired = false, Name=@"todayBossScore", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int todayBossScore
    {
      get { return _todayBossScore; }
      set { _todayBossScore = value; }
    }
    /// <summary>
    /// Unknown fields read into LoginInfo are kept here and written back out with it.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Pairs an int baseId with a count. The id is a varint, unlike the string ids of the next two
  /// types.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"DayMallBuyInfo")]
  [global::System.SerializableAttribute]
  public class DayMallBuyInfo : global::ProtoBuf.IExtensible
  {
    private int _baseId = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"baseId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int baseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }
    
    private int _count = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"count", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Same shape as DayMallBuyInfo, but baseId is a length-delimited string. Data written by one
  /// type cannot be read as the other.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"DayUserBuyInfo")]
  [global::System.SerializableAttribute]
  public class DayUserBuyInfo : global::ProtoBuf.IExtensible
  {
    private string _baseId = string.Empty;
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"baseId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string baseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }
    
    private int _count = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"count", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Same layout and tags as DayUserBuyInfo. An empty baseId or a zero count is omitted on write.
  /// </summary>
  [global::ProtoBuf.ProtoContractAttribute(Name=@"RmbBuyInfo")]
  [global::System.SerializableAttribute]
  public class RmbBuyInfo : global::ProtoBuf.IExtensible
  {
    private string _baseId = string.Empty;
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = false, Name=@"baseId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string baseId
    {
      get { return _baseId; }
      set { _baseId = value; }
    }
    
    private int _count = default(int);
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"count", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValueAttribute(default(int))]
    public int count
    {
      get { return _count; }
      set { _count = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}

#endregion
#pragma warning restore 1591, 0612
