// Stand-in for PlayMaker's variable types (HutongGames.PlayMaker): NamedVariable, the Fsm* variables
// the actions and scripts use, FsmOwnerDefault, and FsmVariables (the per-FSM variable store).
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }

        /// <summary>"None" in the editor: a variable slot with no variable picked.</summary>
        public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }

        protected NamedVariable() { Name = ""; }
        protected NamedVariable(string name) { Name = name; UseVariable = !string.IsNullOrEmpty(name); }

        public override string ToString() { return Name; }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public FsmBool() { }
        public FsmBool(string name) : base(name) { }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmString : NamedVariable
    {
        private string value = "";
        public string Value { get { return value; } set { this.value = value; } }
        public FsmString() { }
        public FsmString(string name) : base(name) { }
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value { get; set; }
        public FsmVector3() { }
        public FsmVector3(string name) : base(name) { }
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    public class FsmColor : NamedVariable
    {
        public Color Value { get; set; }
        public FsmColor() { }
        public FsmColor(string name) : base(name) { }
        public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
    }

    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    /// <summary>An action's target: the FSM's own GameObject, or the one in GameObject.</summary>
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; }

        public FsmOwnerDefault() { GameObject = new FsmGameObject(); }
    }

    /// <summary>
    /// The variables of one FSM. GetFsm* gives the same variable for the same name and creates it
    /// on first use; FindFsm* gives null when there is none yet.
    /// </summary>
    public class FsmVariables
    {
        private readonly Dictionary<System.Type, Dictionary<string, NamedVariable>> variables =
            new Dictionary<System.Type, Dictionary<string, NamedVariable>>();

        private T Find<T>(string name) where T : NamedVariable
        {
            Dictionary<string, NamedVariable> byName;
            NamedVariable variable;
            if (name != null && variables.TryGetValue(typeof(T), out byName) && byName.TryGetValue(name, out variable))
                return (T)variable;
            return null;
        }

        private T Get<T>(string name) where T : NamedVariable, new()
        {
            T variable = Find<T>(name);
            if (variable == null)
            {
                variable = new T { Name = name, UseVariable = true };
                Dictionary<string, NamedVariable> byName;
                if (!variables.TryGetValue(typeof(T), out byName))
                {
                    byName = new Dictionary<string, NamedVariable>();
                    variables[typeof(T)] = byName;
                }
                byName[name] = variable;
            }
            return variable;
        }

        public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
        public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }

        /// <summary>
        /// Unlike PlayMaker's FsmVariables, this stub has no GetFsmColor and no FindFsm for int,
        /// float, bool or string, though PlayMaker has a getter and a finder for each of its
        /// variable types.
        /// </summary>
        public FsmString[] StringVariables
        {
            get
            {
                Dictionary<string, NamedVariable> byName;
                if (!variables.TryGetValue(typeof(FsmString), out byName)) return new FsmString[0];
                return new List<NamedVariable>(byName.Values).ConvertAll(v => (FsmString)v).ToArray();
            }
        }

        public FsmGameObject FindFsmGameObject(string name) { return Find<FsmGameObject>(name); }
        public FsmVector3 FindFsmVector3(string name) { return Find<FsmVector3>(name); }
    }
}
