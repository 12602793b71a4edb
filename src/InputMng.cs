using UnityEngine;

public class InputMng : SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>
{
    public enum Event
    {
        CharacterMoveUp,
        CharacterMoveDown,
        UseSkill,
    }

    /// <summary>
    /// Pressing moves up and releasing moves down.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            ResponseToObserver(Event.CharacterMoveUp);
        }
        else
        {
            ResponseToObserver(Event.CharacterMoveDown);
        }
    }

	void Update()
    {
        // Space works the same as the skill button.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ResponseToObserver(Event.UseSkill);
        }
    }

    public void OnClickSkillButton()
    {
        ResponseToObserver(Event.UseSkill);
    }
}
