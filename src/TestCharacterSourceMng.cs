using Object = UnityEngine.Object;
using Pd = PlayerData;

/// <summary> 실제 원본 데이터를 가진 Source 를 관리함 </summary>
public class TestCharacterSourceMng : CharacterSourceMng
{
    /// <summary> 장비 </summary>
    protected override void _EquipParts(CharacterSource character, string slotName, PartsData parts) {
    }
}
