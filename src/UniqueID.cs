using System;

/// <summary>The kinds of local log rows that take a UniqueID; the value is an id's last digit.</summary>
public enum ID
{
	TYPE_PAY,
	TYPE_ITEM,
	TYPE_BATTLE,
	TYPE_USER,
	TYPE_STAR,
	TYPE_UNLOCK,
	TYPE_CHALLENGE,
}

/// <summary>
/// Primary keys for the save's rows that stay unique across runs: the unix milliseconds of the
/// call (one more than the last one taken, when calls come faster), times ten, plus the kind.
/// </summary>
public static class UniqueID
{
	private static ulong last;

	public static ulong GenID(ID type)
	{
		ulong now = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		last = Math.Max(now, last + 1);
		return last * 10 + (ulong)type;
	}
}
