// Stand-in for UnityEngine.Object, ScriptableObject and the inspector attributes: Unity's null
// semantics (a destroyed object equals null), deferred Destroy, Instantiate and FindAnyObjectByType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.DeferDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Engine.DestroyNow(obj);
        }

        internal virtual void OnDestroyed() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // MemberwiseClone makes a shallow copy, so reference fields are shared with the
            // original. Unity instead clones a GameObject together with its components and
            // children.
            var copy = (T)original.MemberwiseClone();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) ScriptableObject.assets.Add(so);
            return copy;
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (var go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T t && c) return t;
            }
            ScriptableObject.assets.RemoveWhere(a => !a);
            return ScriptableObject.assets.OfType<T>().FirstOrDefault();
        }
    }

    public class ScriptableObject : Object
    {
        internal static readonly HashSet<ScriptableObject> assets = new HashSet<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            assets.Add(so);
            return so;
        }
    }

    /// <summary>
    /// These attribute constructors drop their arguments, whereas Unity's attributes keep them in
    /// public readonly fields such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute { public MinAttribute(float min) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}
