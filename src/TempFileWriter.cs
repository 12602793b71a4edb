using UnityEngine;

public static class TempFileWriter
{
	private struct HEADER
	{
		public int characterId; // 캐릭터 아이디
		public string playerName; // 플레이어 이름
		public float goalTime; // 골장면까지 걸린 시간
		public int keyLength;
	}

	/// <summary>
	/// Fills a header from the record; keyLength is 0 when keys is null.
	/// </summary>
	public static void SaveFile(RecordPlayerData record)
	{
		HEADER header = new HEADER();
		header.characterId = record.player.characterId;
		header.playerName = record.player.name;
		header.keyLength = (record.keys != null) ? record.keys.Length : 0;
	}
}
