// Stand-in for PlayMaker's action attributes (HutongGames.PlayMaker): editor metadata only, inert.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Only two categories exist in this stub, while PlayMaker's own enum lists many more.
    /// </summary>
    public enum ActionCategory
    {
        GameObject,
        Physics
    }

    public enum UIHint
    {
        None,
        Variable
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; private set; }
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public string Category { get; private set; }
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHint Hint { get; private set; }
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public string Section { get; private set; }
        public ActionSectionAttribute(string section) { Section = section; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public Type Type0 { get; private set; }
        public CheckForComponentAttribute(Type type0) { Type0 = type0; }
    }
}
